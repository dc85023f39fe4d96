// Namespaces of the game that files import with a using directive but take nothing from.

namespace Assets.Scripts.Audio
{
}

namespace Assets.Scripts.Common.AnimationExtensions
{
}

namespace Assets.Scripts.Data
{
}

namespace Assets.Scripts.Controllers.Storage
{
}

namespace Assets.Scripts.Managers.LevelManager
{
}

namespace Assets.Scripts.Managers.GameData
{
}
