// The plug-in names these namespaces in using lines but uses nothing from them, so they hold
// no types.
namespace Pridaren.Sled.Models
{
}

namespace Pridaren.Sled.Services
{
}
