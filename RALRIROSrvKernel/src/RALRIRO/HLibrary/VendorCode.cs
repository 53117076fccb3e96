namespace RALRIRO.HLibrary
{
    /// <summary>
    /// Vendor code for the HASP login. The vendor's code is not part of this source, so it holds
    /// none and no key can be logged in with it.
    /// </summary>
    public static class VendorCode
    {
        public const string Code = "";
    }
}
