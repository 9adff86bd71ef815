namespace SellerApp.Code.Proxy
{
    /// <summary>
    /// Contain fields to represent a encoded password.
    /// </summary>
    internal struct PasswordStruct
    {
        /// <summary>
        /// Base64 MD5-hex of the password followed by Base64 of the password.
        /// </summary>
        public string EncodedPassword { get; set; }
        /// <summary>
        /// Base64 of the decimal length of the Base64 password, not of the raw password.
        /// </summary>
        public string EncodedLength { get; set; }
    }
}
