// Replacement for the level-editor core's namespaces that the project imports but takes nothing from.
namespace LE_LevelEditor.Ui { }
namespace LE_LevelEditor.Managers { }
