using UnityEngine;

namespace com.github.valrovia.SyroRel.MonoBehaviours;

/// <summary>
/// Noisemaker item: squeaks one of its clips at random when used. Its unique id is what the game
/// saves for it, so the id, and the save keys it prefixes, survive a reload.
/// </summary>
public class AdvancedNoisemakerProp : GrabbableObject
{
    [Header("Advanced Noisemaker")]
    public AudioClip[] NoiseSFX = [];

    private AudioSource noiseAudio;

    /// <summary>0 until the server gives the item its id.</summary>
    public int UniqueId { get; private set; }

    public string SaveKey => $"{itemProperties.itemName}_{UniqueId}";

    public virtual void Awake()
    {
        noiseAudio = GetComponent<AudioSource>();
    }

    public override void Start()
    {
        base.Start();

        // A loaded id is kept; only a new item gets one.
        if (NetworkUtils.IsServer && UniqueId == 0)
        {
            UniqueId = Random.Range(1, int.MaxValue);
        }
    }

    public override void ItemActivate(bool used, bool buttonDown = true)
    {
        base.ItemActivate(used, buttonDown);
        PlaySound(Random.Range(0, NoiseSFX.Length));
    }

    public void PlaySound(int index)
    {
        noiseAudio.PlayOneShot(NoiseSFX[index]);
    }

    public override int GetItemDataToSave()
    {
        return UniqueId;
    }

    public override void LoadItemSaveData(int saveData)
    {
        base.LoadItemSaveData(saveData);
        UniqueId = saveData;
    }
}
