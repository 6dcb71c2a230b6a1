/// <summary>
/// Write a TEXT message in this class and call it with Copy.Text("TEXT MESSAGE");
/// If we have multiple languages, swap the TEXT MESSAGE for our message ID's to look up
/// the translated text. 
/// </summary>
public static class Copy {
    /// <summary>
    /// Returns the key unchanged, with no lookup.
    /// </summary>
    public static string Text(string key) {
        return key;
    }
}
