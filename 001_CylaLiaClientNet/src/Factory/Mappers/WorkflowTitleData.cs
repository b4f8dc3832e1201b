/*
 * A plain holder for a title and a submenu icon name.
 */
namespace CylaLia.Client.Net.Factory.Mappers;

public class WorkflowTitleData
{
    public string Title { get; set; }
    public string SubMenuIcon { get; set; }
}
