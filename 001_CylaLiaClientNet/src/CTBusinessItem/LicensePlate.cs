/*
 * A BusinessItem subtype with no members of its own. Each constructor forwards to the matching
 * base constructor.
 */
using CylaLia.Client.Net.CTBusinessObject;
namespace CylaLia.Client.Net.CTBusinessItem;

public class LicensePlate : BusinessItem
{
    public LicensePlate() : base() { }

    public LicensePlate(BusinessObject bo) : base(bo) { }

    public LicensePlate(BusinessItem bi) : base(bi) { }
}
