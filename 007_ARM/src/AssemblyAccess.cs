// The tests create ApiServer behind the licence check and set Program.Logger as Program does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ARM.Tests")]
