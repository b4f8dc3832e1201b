/*
 * Lists Add and Copy as the calculator's after-close operation choices.
 */
namespace CylaLia.Client.Net.Models.Enums
{
    public enum CalculatorOperationAfterCloseEnum
    {
        Add,
        Copy
    }
}
