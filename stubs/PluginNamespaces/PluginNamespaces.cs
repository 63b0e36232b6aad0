// Stands in for the namespaces of plug-ins that files of src/ name in a using and use nothing from:
// a namespace exists in an assembly only through a type, so each holds one marker and nothing else.
//   ExitGames.Client.Photon  Photon networking SDK   (GameManager.ChangeScene.cs)
//   SimpleJSON               SimpleJSON parser       (GameManager.ChangeScene.cs)
//   SimpleJson               SimpleJson parser       (WorldObjectBanner.cs)
//   MiniJSON                 MiniJSON parser         (NetworkRequestManager_PvnAndEventDungeons.cs)
//   Boomlagoon.JSON          Boomlagoon JSON parser  (Enemy_Damage.cs)
//   M4u                      M4u (MVVM for Unity)    (PlayersStatus.BattleData.cs)
//   RSG                      RSG Promise library     (QuestEventMediator.cs)
//   MadLevelManager          Mad Level Manager       (Card_UnifiedAttackSkills.cs)
//   ExtensionMethods         extension-method library (PointRewardEventResult.cs)
//   ExTables                 table library            (PointRewardEventResult.cs)
//   PandoraTables.Tables     generated master tables  (MarelessReverieFacilityData.cs, MarelessReverieFacilityModel.cs)
namespace ExitGames.Client.Photon { public static class PhotonMarker { } }
namespace SimpleJSON { public static class SimpleJSONMarker { } }
namespace SimpleJson { public static class SimpleJsonMarker { } }
namespace MiniJSON { public static class MiniJSONMarker { } }
namespace Boomlagoon.JSON { public static class BoomlagoonJSONMarker { } }
namespace M4u { public static class M4uMarker { } }
namespace RSG { public static class RSGMarker { } }
namespace MadLevelManager { public static class MadLevelManagerMarker { } }
namespace ExtensionMethods { public static class ExtensionMethodsMarker { } }
namespace ExTables { public static class ExTablesMarker { } }
namespace PandoraTables.Tables { public static class PandoraTablesMarker { } }
