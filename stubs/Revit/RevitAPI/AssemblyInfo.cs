// Stand-in: assembly attributes of the host API; the host program and the tests may use its internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RevitHost")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ICRevitLink.Tests")]
