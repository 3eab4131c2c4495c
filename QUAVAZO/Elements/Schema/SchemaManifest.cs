/*
 * An entity listing schema file names; the list starts empty.
 */
using QUAVAZO.Common;

namespace QUAVAZO.Elements.Schema;

public class SchemaManifest : QUAVAZOEntity, IVSFManifest
{
    public SchemaManifest()
    {
        Files = new List<string>();
    }

    public List<string> Files { get; set; }
}
