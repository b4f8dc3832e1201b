/*
 * A GS1 code with its name, whose equality and hashing use only Code, compared case-insensitively
 * under the invariant culture.
 */
namespace CylaLia.Client.Net.Models.Barcoder.GS1
{
    public class GS1Value
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            return Code + " " + Name;
        }

        public override bool Equals(object obj)
        {
            GS1Value validatedGS1Value = obj as GS1Value;
            if (validatedGS1Value == null)
            {
                return false;
            }
            // Name is ignored, so values with equal Code but different Name are equal.
            return string.Equals(validatedGS1Value.Code, this.Code, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Matches Equals, so codes differing only in case hash alike; a null Code hashes to 0.
            return Code == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(Code);
        }
    }
}
