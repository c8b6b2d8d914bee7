// Namespaces that 007 files only import and take no type from.
namespace ARM.RestHandlers.Routes { }
namespace ARM.Commands { }
namespace ARM.Agents { }
namespace ARM.Meter { }
namespace ARM.MultidimensionalGraphs { }
namespace ARM.RestModel { }
namespace ARM.DataModel { }
namespace APIServer { }
namespace APIServer.FSharpTypesExtension { }
namespace STD { }
namespace STD.BaseTypes { }
namespace R4000.ARM.RestHandlers { }
namespace R4STools { }
namespace Obrabotka { }
