// Namespaces the scheme editor files only import (EditorF: Scada.Model, Scada.Model.Model;
// psProject: Eeprom); no type of theirs is used.
namespace Scada.Model.Model
{
}

namespace Eeprom
{
}
