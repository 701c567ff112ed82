// Namespaces that scripts import but whose types are not part of this project; nothing is used from them.
namespace GameData
{
}

namespace ConstantData
{
}

namespace StateMachine
{
}

namespace PathFinding
{
}

namespace ULogger
{
}

namespace Dragon
{
}

namespace AssemblyCSharp
{
}
