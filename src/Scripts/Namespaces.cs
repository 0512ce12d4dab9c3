// Namespaces that the scripts import and that hold nothing of their own
namespace BalanceSettings { }
namespace SampleClassLibrary { }
namespace SampleClassLibraryShared { }
namespace SampleClassLibraryLeagueInfo { }
namespace GameData { }
namespace Extensions { }
namespace AssemblyCSharp { }
namespace Assets.Scripts.UI.Windows { }
namespace Assets.Scripts.Models { }
namespace Assets.Scripts.Server { }
namespace SharedData {
	public class Enums : global::Enums { }
}
