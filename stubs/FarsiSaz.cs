// Stand-in for FarsiSaz, the Persian shaper for Unity's left-to-right Text: each letter takes its joined
// form (lam-alef as one ligature), then the whole is reversed. Other characters pass unchanged.

public static class FarsiSaz
{
  // Each letter's first presentation form and how many: isolated, final, then initial and medial.
  static readonly Dictionary<char, (int first, int forms)> letters = Letters();

  static Dictionary<char, (int first, int forms)> Letters()
  {
    var table = new Dictionary<char, (int first, int forms)>
    {
      ['پ'] = (0xFB56, 4), ['چ'] = (0xFB7A, 4), ['ژ'] = (0xFB8A, 2), ['ک'] = (0xFB8E, 4), ['گ'] = (0xFB92, 4), ['ی'] = (0xFBFC, 4)
    };
    var first = 0xFE81;
    foreach (var (letter, forms) in "آأؤإئابةتثجحخدذرزسشصضطظعغفقكلمنهوىي".Zip("22224242444442222444444444444444224"))
    {
      table[letter] = (first, forms - '0');
      first += forms - '0';
    }
    return table;
  }

  public static string MakeMePersian(string text)
  {
    var shaped = new List<char>();
    for (var i = 0; i < text.Length; i++)
    {
      if (!letters.TryGetValue(text[i], out var letter))
      {
        shaped.Add(text[i]);
        continue;
      }
      var joinsBefore = i > 0 && letters.TryGetValue(text[i - 1], out var before) && before.forms == 4;
      var joinsAfter = i + 1 < text.Length && letters.ContainsKey(text[i + 1]);
      var alef = text[i] == 'ل' && joinsAfter ? "آأإا".IndexOf(text[i + 1]) : -1;
      if (alef >= 0)
      {
        shaped.Add((char)(0xFEF5 + alef * 2 + (joinsBefore ? 1 : 0)));
        i++;
        continue;
      }
      var form = letter.forms == 2 ? (joinsBefore ? 1 : 0) : joinsBefore && joinsAfter ? 3 : joinsAfter ? 2 : joinsBefore ? 1 : 0;
      shaped.Add((char)(letter.first + form));
    }
    shaped.Reverse();
    return new string(shaped.ToArray());
  }
}
