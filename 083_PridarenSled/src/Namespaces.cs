// SledIDE names this namespace in a using line but uses nothing from it, so it holds no types.
namespace Pridaren.Sled.Properties
{
}
