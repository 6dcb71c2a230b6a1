/*
 * String and animation helpers: shortening and line-breaking names for text meshes, stripping
 * currency symbols, and posing or playing Animation clips at their start, end or backwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Helper
{
    /// <summary>
    /// Truncates a given name to charAmt and adds '...'.
    /// </summary>
    /// <returns>The name.</returns>
    /// <param name="name">Name.</param>
    /// <param name="charAmt">Char amt.</param>
    public static string TruncateName(string name, int charAmt)
    {
        // Keeps charAmt - 2 characters and appends three dots, so the result is one longer than
        // charAmt: "abcdefghij" with 6 becomes "abcd...". Text of charAmt or fewer characters
        // passes through unchanged.
        if (name.Length > charAmt)
        {
            name = name.Substring(0, charAmt - 2) + "...";

        }
        return name;
    }

    public static string GenerateGUID()
    {
        return System.Guid.NewGuid().ToString().ToUpper();
    }

    public static string RemoveCurrencySymbol(string text)
    {
        // remove currency symbols
        char[] charArray = text.ToCharArray();
        // Keeps only digits, commas and periods, so "$1,299.00" becomes "1,299.00".
        charArray = Array.FindAll(charArray, (c => (Char.IsNumber(c) || c == ',' || c == '.')));

        return new string(charArray);
    }

    public static string BreakAndTruncateName(string text, int charLimit, int nameTruncationAmt)
    {
        try
        {
            // Builds two lines from the text before the first space or hyphen and the text after
            // the last one, each truncated to nameTruncationAmt: "alpha-beta gamma" becomes
            // "alpha\ngamma". Text with no separator makes the first Substring throw, and the
            // catch wraps the whole text with BreakForTextMesh and truncates it to twice
            // nameTruncationAmt.
            int wordBreakPoint = 0;
            int firstWordEnd = 0;

            // FIRST WORD (Truncate first line at this point)
            int firstSpace = text.IndexOf(' ') != -1 ? text.IndexOf(' ') : int.MaxValue;
            int firstHyphen = text.IndexOf('-') != -1 ? text.IndexOf('-') : int.MaxValue;
            wordBreakPoint = Mathf.Min(firstSpace, firstHyphen);

            // LAST WORD (Truncate second line at this point)
            int lastSpace = text.LastIndexOf(' ');
            int lastHyphen = text.LastIndexOf('-');
            firstWordEnd = Mathf.Max(lastSpace, lastHyphen);

            string firstWord = text.Substring(0, wordBreakPoint);
            string secondWord = text.Substring(firstWordEnd + 1);

            firstWord = TruncateName(firstWord, nameTruncationAmt);
            secondWord = TruncateName(secondWord, nameTruncationAmt);

            text = firstWord + "\n" + secondWord;

            return text;
        }
        catch (Exception)
        {
            Debug.LogError("ERROR: Bad Name - " + text);
            return Helper.TruncateName(Helper.BreakForTextMesh(text, charLimit), nameTruncationAmt * 2);
        }
    }

    public static string BreakForTextMesh(string text, int charLimit)
    {
        int spaceMarker = 0;
        int lastWordBreak = 0;
        // Counts characters and, each time the count passes charLimit, inserts a newline after the
        // last space seen so far, then restarts the count: "aaa bbb ccc" with a limit of 5 becomes
        // "aaa \nbbb ccc".
        int charsToNextBreak = text.ToCharArray().Length;
        int newLineIndexCount = 0;

        for (int i = 0; i < charsToNextBreak; i++)
        {
            if (text[i] == ' ')
            {
                if (spaceMarker == 0)
                {
                    spaceMarker = i;
                }

                lastWordBreak = i;
            }

            newLineIndexCount++;

            if (newLineIndexCount > charLimit)
            {
                text = text.Insert(lastWordBreak + 1, "\n");
                newLineIndexCount = 0;
            }
        }

        return text;
    }

    public static void ResetAnim(Animation anim)
    {
        // Poses the object at the start of its default clip without playing it.
        anim.gameObject.SampleAnimation(anim.clip, 0.0f);
    }

    /// <summary>
    /// Leaves the object posed at the final frame of the named or default clip, as if it had played
    /// through.
    /// </summary>
    public static void FinishAnim(Animation anim, string opt_clipName = "")
    {
        // stops the animation
        anim.Stop();

        // if no clipname supplied, use current clip in animation component
        string clipName = opt_clipName;
        if (string.IsNullOrEmpty(clipName))
        {
            clipName = anim.clip.name;
        }

        // samples the animation
        anim.gameObject.SampleAnimation(anim.GetClip(clipName), anim.GetClip(clipName).length);
    }

    public static float ReverseAnim(Animation anim, string opt_clipName = "")
    {
		string clipName = opt_clipName;

        // if no clipname supplied, use current clip in animation component
		if (string.IsNullOrEmpty(clipName))
        {
			clipName = anim.clip.name;
        }

        // reverses the animation
		float length = anim[clipName].length;
		// Playing at speed -1 from time = length runs the clip backwards; the returned length is
		// how long that takes, for example as a wait before continuing.
		anim[clipName].speed = -1;
		anim[clipName].time = length;

		// plays the animation
		anim.Play(clipName);
		
		return length;
    }
	
	public static void SetTextMeshList( ref List<TextMesh> list, string text )
	{
		foreach( TextMesh tm in list )
		{
			tm.text = text;
		}

	}
}
