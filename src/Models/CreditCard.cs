/*
 * Plain card-data holder with no SQLite mapping and no logic. IsExpiryValid and the formatted,
 * last-four and redacted numbers are stored values, not derived from CardNumber or the expiry
 * fields.
 */
namespace ZenroRix.Models
{
    public class CreditCard
    {

        public bool IsExpiryValid { get; set; }
        public string FormattedCardNumber { get; set; }
        public string CardType { get; set; }
        public string PostalCode { get; set; }
        public int ExpiryYear { get; set; }
        public string Cvv { get; set; }
        public string LastFourDigitsOfCardNumber { get; set; }
        public string CardholderName { get; set; }
        public string CardNumber { get; set; }
        public int ExpiryMonth { get; set; }
        public string RedactedCardNumber { get; set; }



    }
}
