/*
 * Read request; adds nothing to the shared BaseCardRequest settings.
 */
namespace LocalService.Service.Models.Card
{
    public  class ReadCardRequest:BaseCardRequest
    {
    }
}
