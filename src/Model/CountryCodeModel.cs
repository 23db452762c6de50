namespace BrineRex.Model
{
    /// <summary>
    /// One entry of the country-code list; "null" means no code and "Custom" the typed one.
    /// </summary>
    public class CountryCodeModel
    {
        public CountryCodeModel(string countryCode, string countryName)
        {
            CountryCode = countryCode;
            CountryName = countryName;
        }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }
    }
}
