// Hides the auth token and the saved values in PlayerPrefs: a XOR with the key, so the same operation decrypts.
public static class XORCipher {
    private const string key = "CarFactoryTycoon";

    public static string Encrypt(string text) {
        return Xor(text);
    }

    public static string Decrypt(string text) {
        return Xor(text);
    }

    private static string Xor(string text) {
        // Null and empty strings come back unchanged.
        if (string.IsNullOrEmpty(text))
            return text;

        char[] result = new char[text.Length];
        for (int i = 0; i < text.Length; i++)
            result[i] = (char)(text[i] ^ key[i % key.Length]);
        return new string(result);
    }
}
