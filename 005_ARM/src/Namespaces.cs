// Namespaces the files import with no type used from them.
namespace ARM.Components.Tools { }
namespace ARM.Tools.TreeImage { }
namespace ARM.Tree { }
namespace ARM.ScadaData { }
namespace CommonLib { }
