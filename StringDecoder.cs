/*
 * Turns stored literals back into text by shifting every character down by a fixed offset, then
 * interns the result.
 */
using System;

static class StringDecoder
{
    internal static string Decode(string input)
    {
        char[] value = input.ToCharArray();
        char[] new_value = value;

        int i = value.Length;
        while (i > 0)
        {
            int j = --i;
            value[j] = (char)(new_value[j] - 5225);
            value = new_value;
        }
        return String.Intern(new string(value));
    }
}
