/// <summary>
/// Decodes each character by XORing its low byte with the string length minus its index and its
/// high byte with the index, then returns the interned result.
/// </summary>
public class StringDecoder
{
    public static string Decode(string s)
    {
        int n = s.Length;
        char[] ca = new char[n];

        for (int i = 0; i < n; ++i)
        {
            char c = s[i];

            // XOR char (string length - position)
            // XOR char position
            byte b1 = (byte)(c ^ n - i);
            byte b2 = (byte)((c >> 8) ^ i);

            ca[i] = (char)((b2 << 8) | b1);
        }

        return string.Intern(new string(ca));
    }
}
