// Stand-in: the product's data-service connection class, named by an alias in the SDK and not used.
namespace Dralalio.UADataService.Base
{
    public class CDBConnection
    {
    }
}
