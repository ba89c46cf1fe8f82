// Namespaces of the product that the SDK names in using directives but takes nothing from.
// This file is compiled into the SDK so that those directives resolve.
namespace Dralalio.Common.ExportModels { }
namespace Dralalio.Export { }
namespace Dralalio.DBEntity { }
namespace Dralalio.Utilities.DateTime { }
namespace Dralalio.Context.Vorgang { }
namespace Dralalio.UADataService.Archiv { }
namespace Dralalio.UADataService.IntConfig { }
namespace UAManagement.Context { }
namespace UAManagement.Helper { }
namespace UAManagement.Stamm { }
namespace UAManagement.UAConst { }
namespace UAManagement.UARechnung { }
namespace UAManagement.Registry { }
