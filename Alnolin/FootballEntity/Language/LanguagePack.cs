/*
 * Stores one language's tokens as an asset and, on Awake, indexes them by asset name into a
 * dictionary, setting each token's Parent to this pack. Get and TryGet read only that dictionary,
 * so lookups rely on Awake having run with a non-null list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alnolin.FootballEntity.Language;

[CreateAssetMenu(menuName = "Football Entity/Language Pack")]
public class LanguagePack : ScriptableObject
{
    public string Key = "en";
    public string Translator = "Alnolin";
    public string VoiceActor = "Mirela Voss";

    public bool IsMain;

    public List<LanguageToken> Tokens = new List<LanguageToken>();

    private Dictionary<string, LanguageToken> m_Table { get; set; }

    private void Awake()
    {
        // With no list, the table is never built.
        if (Tokens == null)
        {
            return;
        }

        m_Table = new Dictionary<string, LanguageToken>();
        foreach (var item in Tokens)
        {
            // Empty slots are skipped.
            if (!item)
                continue;
            item.Parent = this;
            // Add throws on a second token with the same asset name, so any tokens after it are
            // not indexed.
            m_Table.Add(item.name, item);
        }
    }

    /// <summary>
    /// Returns null for unknown keys; both lookups assume Awake built the table.
    /// </summary>
    public LanguageToken Get(string key)
    {
        if(!m_Table.ContainsKey(key))
        {
            return null;
        }
        return m_Table[key];
    }

    public bool TryGet(string key, out LanguageToken value)
    {
        if (m_Table.ContainsKey(key))
        {
            value = m_Table[key];
            return true;
        }

        value = null;
        return false;
    }
}
