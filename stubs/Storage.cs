// Stand-in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame does not have: the title
// location is the folder of the executable.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public static class StorageContainer
    {
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }
    }
}
