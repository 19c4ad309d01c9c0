// Stands in for NUnit 2's NUnit.Framework.SyntaxHelpers namespace, which the part's own test
// names; in NUnit 3 its Is and Assert.That live in NUnit.Framework.
namespace NUnit.Framework.SyntaxHelpers
{
}
