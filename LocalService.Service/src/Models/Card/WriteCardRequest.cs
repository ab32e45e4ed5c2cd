/*
 * Write request: BaseCardRequest settings plus the three strings passed to Write or Sendout.
 */
namespace LocalService.Service.Models.Card
{
    public class WriteCardRequest:BaseCardRequest
    {
        public  string CardStr1 { get;  set; }
        public  string CardStr2 { get;  set; }
        public  string CardStr3 { get;  set; }
    }
}
