using System;
using System.Globalization;

using System.Text.RegularExpressions;

/// <summary>
/// Regular expressions with RFC822 implementation in .NET
/// </summary>
public class RegexUtilities
{
    //
    // Domain segment: http://stackoverflow.com/questions/5258977/are-hyphens-allowed-in-the-second-level-domain-name
    // Dot: http://en.wikipedia.org/wiki/Dot_(Unicode)
    //	
    bool invalid = false;

    public RegexUtilities()
    {
    }

    /// <summary>
    /// Domain is mapped to ASCII first so internationalised domains can match the ASCII-only
    /// pattern below.
    /// </summary>
    public bool IsValidEmail(string strIn)
    {
        // Return true if strIn is in valid e-mail format.
        //
        invalid = false;
        if (String.IsNullOrEmpty(strIn))
            return false;

        // Use IdnMapping class to convert Unicode domain names.
        //
        try
        {
            // The 200 ms timeout bounds the match time; a timeout counts as invalid.
            strIn = Regex.Replace(strIn, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }

        // Set by DomainMapper when IdnMapping rejects the domain.
        if (invalid)
            return false;

        // Return true if strIn is in valid e-mail format.
        //
        try
        {
            // Local part is either quoted or starts and ends with a letter or digit without two
            // dots in a row; the domain is a bracketed IPv4 or dotted labels.
            return Regex.IsMatch(strIn,
                   @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                   @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                   RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
    }

    /// <summary>
    /// Map character to ACE string
    /// </summary>
    /// <param name="match"></param>
    /// <returns></returns>
    private string DomainMapper(Match match)
    {
        var idn = new IdnMapping();

        // Group 1 is the "@", group 2 everything after it.
        var domainName = match.Groups[2].Value;
        try
        {
            domainName = idn.GetAscii(domainName);
        }
        catch (ArgumentException)
        {
            invalid = true;
        }

        return match.Groups[1].Value + domainName;
    }
}
