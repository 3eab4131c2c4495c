/*
 * CelEnvSpec gathers the inputs BuildEnvironment reads: the function declarations and the proto
 * descriptors. Callers can fill it step by step, for example through WithFunctions for each
 * provider, before the environment is built.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf.Reflection;


namespace QUAVAZO.DSL.Runtime
{
    // -------- Minimal environment spec (pluggable) ----------
    public sealed class CelEnvSpec
    {
        public List<CelVarDecl> Vars { get; } = new();         // optional explicit variables
        public List<CelFuncDecl> Funcs { get; } = new();       // custom functions
        public IList<FileDescriptor> FileDescriptors { get; set; } = new List<FileDescriptor>();

        /// <summary>
        /// Appends in provider order and keeps duplicates. A null provider is ignored, and the same
        /// spec is returned so calls can be chained.
        /// </summary>
        public CelEnvSpec WithFunctions(IQuavazoFunctionProvider provider)
        {
            if (provider != null)
                foreach (var f in provider.GetFunctions()) Funcs.Add(f);
            return this;
        }
    }

    public sealed class CelVarDecl    { public string Name { get; set; } = default!; public string Type { get; set; } = default!; } // e.g. "Program", "EntityContext"
    public sealed class CelFuncDecl
    {
        public string Name { get; set; } = default!; // e.g. CURRENT_DATE_OFFSET
        public Type[] ArgTypes { get; set; } = Array.Empty<Type>(); // e.g. [String, Int64]
        /// <summary>
        /// Receives the call's arguments as one array, in the order given by ArgTypes.
        /// </summary>
        public Func<object[], object> Impl { get; set; } = default!;
    }
}
