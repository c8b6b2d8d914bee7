// Namespaces that 003 files only import and take no type from.
namespace ARM.Consol { }
namespace ARM.Forms { }
namespace ARM.Print { }
namespace ARM.RetailParamForms { }
namespace ARM.CustomForms { }
namespace ARM.Data { }
namespace ARM.Express { }
namespace DataTreeDenominator { }
