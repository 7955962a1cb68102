namespace Welvalin.Shared.Enums
{
}

namespace Welvalin.Shared.Scripts.Data
{
}

namespace Welvalin.Shared.Scripts.Extensions
{
}

namespace Welvalin.Shared.Scripts.UserManage.Records
{
}
