/*
 * Builds a Unity WWW request, copying the header dictionary into the Hashtable this WWW
 * constructor takes.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

namespace Swrve
{
    public static class CrossPlatformUtils
    {
        public static WWW MakeWWW(string url, byte[] encodedData, Dictionary<string, string> headers)
        {
            return new WWW(url, encodedData, new Hashtable(headers)); 
        }
    }
}
