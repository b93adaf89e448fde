// Namespaces that the files import and that hold none of the types they use.
namespace BrataRen.MergeDragons.BrataRen.Achievements { }
namespace BrataRen.MergeDragons.BrataRen.Game.Economy { }
namespace BrataRen.MergeDragons.BrataRen.Framework.Services.Economy { }
namespace GameSparks.Api.Messages { }
