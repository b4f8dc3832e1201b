/*
 * Content kinds; None is fixed at zero, and workflow follows as 1.
 */
namespace CylaLia.Client.Net.Models.Enums
{
    public enum ContentType
    {
        None=0, workflow, BusinessItem, Message, InputForm
    }
}
