/*
 * Maps language keys to packs and resolves tokens with fallback. Awake builds the lookup table.
 * GetToken caches the last pack it used, and falls back to the first pack for an unknown language
 * or a missing key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alnolin.FootballEntity.Language;

[CreateAssetMenu(menuName = "Football Entity/Language Database")]
public class LanguageDatabase : ScriptableObject
{
    public List<LanguagePack> Packs;

    private LanguagePack Current;

    private Dictionary<string, LanguagePack> m_Table { get; set; }

    public LanguagePack Default => Packs[0];

    private void Awake()
    {
        if (Packs == null)
        {
            return;
        }

        m_Table = new Dictionary<string, LanguagePack>();
        foreach (var item in Packs)
        {
            // Null entries are skipped; a duplicate Key makes Dictionary.Add throw, so the packs
            // after it never reach the table.
            if (item)
                m_Table.Add(item.Key, item);
        }
    }

    public LanguageToken GetToken(string lang, string key)
    {
        if (!Current || Current.Key != lang)
            Current = m_Table.ContainsKey(lang)? m_Table[lang] : Default;
        
        var token = Current.Get(key);
        if (!token)
            token = Default.Get(key);

        return token;
    }
}
