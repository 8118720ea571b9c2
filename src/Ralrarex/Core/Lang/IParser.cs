/*
 * Contract for turning a text into a string-to-string dictionary.
 */
using System.Collections.Generic;


namespace Ralrarex.Core.Lang
{
    public interface IParser
    {
        IDictionary<string, string> Parse(string txt);
    }
}
