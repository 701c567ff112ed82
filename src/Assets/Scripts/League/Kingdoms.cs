// The league windows import this namespace; nothing is used from it.
namespace Kingdoms
{
}
