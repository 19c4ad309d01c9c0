// SledIDE names this namespace in a using line; nothing in it is used, so it holds no types.
namespace Pridaren.Sled.Properties
{
}
