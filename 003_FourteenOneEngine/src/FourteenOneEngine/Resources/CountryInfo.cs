namespace FourteenOneEngine.Resources
{
    /// <summary>
    /// A country a player can represent: its name, its three-letter code, and the two- and
    /// three-letter abbreviations the country filter matches.
    /// </summary>
    public class CountryInfo
    {
        public string Name { get; private set; }
        public string Code { get; private set; }
        public string[] Abbrevs { get; private set; }

        public CountryInfo(string name, string code, params string[] abbrevs)
        {
            Name = name;
            Code = code;
            Abbrevs = abbrevs;
        }
    }
}
