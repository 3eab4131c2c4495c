/*
 * Puts the CEL runtime behind ICelCompiler in three steps. BuildEnvironment creates a
 * CelEnvironment from the spec's file descriptors and registers each function. Compile only checks
 * and stores the expression text. Program hands that text to the environment's own Compile and
 * wraps the returned delegate. So an expression is handed to the runtime only in Program, and the
 * same environment must be passed to both calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cel;
using Cel.Internal;
using Google.Protobuf.Reflection;

namespace QUAVAZO.DSL.Runtime
{
    // -------- Implementation over the NuGet CEL runtime ----------
    public sealed class CelNuGetCompiler : ICelCompiler
    {
        public ICelEnvironment BuildEnvironment(CelEnvSpec spec)
        {
            if (spec == null) throw new ArgumentNullException(nameof(spec));

            // If FileDescriptors were supplied, merge them into a new environment.
            // Otherwise use default environment (which already includes all Google WKTs + JSON aliases).
            CelEnvironment env;
            // A null FileDescriptors list becomes an empty array, so a new CelEnvironment is built
            // in every case.
            FileDescriptor[] freshFds = spec.FileDescriptors?.ToArray() ?? Array.Empty<FileDescriptor>();
            env = new CelEnvironment(freshFds, null);

            // Register custom functions
            foreach (var fn in spec.Funcs)
            {
                // Null entries and entries without an Impl are skipped without error, and null
                // ArgTypes registers a function that takes no arguments.
                if (fn?.Impl == null) continue;
                Type[] args = fn.ArgTypes ?? Type.EmptyTypes;
                var impl = fn.Impl;

                // Register function with original name
                env.RegisterFunction(fn.Name, args, args_obj => impl(args_obj));

                // Also register uppercase version
                var upperName = fn.Name.ToUpperInvariant();
                // For "Contains" this registers Contains, CONTAINS and contains. For "SUM" it
                // registers only SUM and sum, because the uppercase name equals the original.
                // These checks keep any name from being registered twice.
                if (!string.Equals(fn.Name, upperName, StringComparison.Ordinal))
                    env.RegisterFunction(upperName, args, args_obj => impl(args_obj));

                // Also register lowercase version
                var lowerName = fn.Name.ToLowerInvariant();
                if (!string.Equals(fn.Name, lowerName, StringComparison.Ordinal) &&
                    !string.Equals(upperName, lowerName, StringComparison.Ordinal))
                    env.RegisterFunction(lowerName, args, args_obj => impl(args_obj));
            }

            return new Env(env);
        }

        public ICelCheckedExpr Compile(ICelEnvironment env, string celExpression)
        {
            if (env == null) throw new ArgumentNullException(nameof(env));
            // Blank or whitespace-only text also throws ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(celExpression)) throw new ArgumentNullException(nameof(celExpression));

            // Validate at runtime later; type checking is optional for NuGet impl. Just wrap expression.
            return new Checked(celExpression);
        }

        public ICelProgram Program(ICelEnvironment env, ICelCheckedExpr checkedExpr)
        {
            // Only the Env and Checked objects this class creates are accepted; any other
            // implementation throws ArgumentException.
            var e = env as Env ?? throw new ArgumentException("Invalid env", nameof(env));
            var c = checkedExpr as Checked ?? throw new ArgumentException("Invalid checked expr", nameof(checkedExpr));

            CelProgramDelegate delegateProgram = e.Inner.Compile(c.PreparedExpression);
            return new ProgramImpl(delegateProgram);
        }

        // --- internal wrappers ---
        private sealed class Env : ICelEnvironment { public CelEnvironment Inner { get; } public Env(CelEnvironment inner) => Inner = inner ?? throw new ArgumentNullException(nameof(inner)); }
        private sealed class Checked : ICelCheckedExpr { public string PreparedExpression { get; } public Checked(string expr) => PreparedExpression = expr ?? throw new ArgumentNullException(nameof(expr)); }
        private sealed class ProgramImpl : ICelProgram
        {
            private readonly CelProgramDelegate _prog;
            public ProgramImpl(CelProgramDelegate prog) => _prog = prog ?? throw new ArgumentNullException(nameof(prog));
            /// <summary>
            /// The variables go to the delegate unchanged, so any wrapping must be done before
            /// Evaluate is called.
            /// </summary>
            public object Evaluate(IDictionary<string, object> variables) => _prog(variables);
        }
    }
}
