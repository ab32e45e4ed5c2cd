/*
 * Carries a single string of ids, the request's only field.
 */
namespace ElleRio.Api
{
    public class UpdatePaymentRequest
    {
        public string Ids { get; set; }
    }
}
