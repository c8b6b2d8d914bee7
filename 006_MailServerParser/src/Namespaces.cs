// Namespaces the parsers import and use no type from.
namespace GenSchema { }
namespace MailServer.Properties { }
namespace MailServer.ESUT { }
