/*
 * An entity listing file names, starting with an empty list.
 */
using QUAVAZO.Common;

namespace QUAVAZO.Elements
{
    public class ResourceManifest : QUAVAZOEntity, IVSFManifest
    {
        public ResourceManifest()
        {
            Files = new List<string>();
        }
        public List<string> Files { get; set; }
    }
}
