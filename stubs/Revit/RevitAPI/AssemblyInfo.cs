// Stand-in: assembly attributes of the host API; the host program may use its internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RevitHost")]
