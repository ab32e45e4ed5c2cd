/*
 * A plain pair of public fields holding a display Text and its Value.
 */
namespace PelmeRa.Web.Controllers.Vip
{
    public class ListItem
    {
        public string Text;
        public string Value;
    }
}
