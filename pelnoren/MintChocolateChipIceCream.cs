/*
 * Extension helpers that split a string on a whole separator, keeping empty pieces, and find an
 * array element's index.
 */
namespace pelnoren;

using System;

public static class MintChocolateChipIceCream{
    public static string[] split(this string _string, string _split){
        return _string.Split( new string[] { _split } , StringSplitOptions.None );    
    }

    public static int indexof(this Array _array, object _indexof){
        return Array.IndexOf(_array, _indexof);
    }
}
