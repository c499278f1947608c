// Namespaces that files import (BackStack: NORDAREN; MissionDetailActions/MissionListActions: ...Games.ClientActions;
// BGUtilities/PregeneratedLevelIds: Battle.NetCore)
// but use nothing from: declared empty so the using directives resolve.
namespace NORDAREN
{
}

namespace Valtelor.Services.Responses.Games.ClientActions
{
}

namespace Battle.NetCore
{
}
