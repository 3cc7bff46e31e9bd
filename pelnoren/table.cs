/*
 * Wraps a dictionary so reading a missing key returns the type's default value instead of
 * throwing.
 */
namespace pelnoren;
using System.Collections.Generic;
public class table<TKey, TValue>{
    public Dictionary<TKey, TValue> t = new Dictionary<TKey, TValue>();
    public TValue this[TKey k]{
        get{
            return (t.ContainsKey(k) == false ? default(TValue) : t[k]);
        }
        set{
            t[k] = value;
        }
    }
}
