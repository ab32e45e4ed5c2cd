/*
 * Returns a success flag together with a retail id string.
 */
namespace ElleRio.Api
{
    public class UpdateOnLineStatusResponse
    {
        public bool Result { get; set; }
        public string RetailId { get; set; }
    }
}
