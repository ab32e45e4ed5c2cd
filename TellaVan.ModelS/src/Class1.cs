/*
 * Declares an empty class that, unlike the shown models, does not derive from EntityS.
 */
namespace TellaVan.ModelS
{
    public class Class1
    {
    }
}
