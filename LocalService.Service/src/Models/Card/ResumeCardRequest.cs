/*
 * Resume request with only the shared BaseCardRequest fields.
 */
namespace LocalService.Service.Models.Card
{
    public class ResumeCardRequest:BaseCardRequest
    {
    }
}
