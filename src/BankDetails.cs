/*
 * One bank account from the BankDetails JSON; each field starts as an empty string.
 */
namespace TorriVik.RummySport
{
    public class BankDetails
    {
        public string AccName { get; set; } = string.Empty;
        public string AccNumber { get; set; } = string.Empty;
        public string BankName { get; set; } = string.Empty;
        public string IfscCode { get; set; } = string.Empty;
    }
}
