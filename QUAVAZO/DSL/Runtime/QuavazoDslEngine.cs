using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Google.Protobuf.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QUAVAZO.DSL.Handlerbars;
using QUAVAZO.DSL.Runtime.Functions;

namespace QUAVAZO.DSL.Runtime
{
	// -------- High-level evaluators that behave like your previous engine ----------
	public sealed class QuavazoDslEngine
	{
		private readonly ICelCompiler _compiler;
		private readonly ITemplateResolver? _templates;

		private ICelEnvironment _env;
		private ExpressionPreprocessor? _preprocessor;

		public QuavazoDslEngine(
			ITemplateResolver? templateResolver = null,
			CelEnvSpec? spec = null)
		{
			_compiler = new CelNuGetCompiler();
			_templates = templateResolver;
			_env = _compiler.BuildEnvironment(spec ?? DefaultSpec());
		}

		/// <summary>
		/// Passing only a template resolver matches both this and the spec overload, so a caller
		/// must name or type the second argument.
		/// </summary>
		public QuavazoDslEngine(
			ITemplateResolver? templateResolver = null,
			IList<FileDescriptor>? protoFileDescriptors = null)
		{
			_compiler = new CelNuGetCompiler();
			_templates = templateResolver;
			_env = _compiler.BuildEnvironment(DefaultSpec(protoFileDescriptors));
		}

		/// <summary>
		/// Constructor with function providers for composition.
		/// </summary>
		public QuavazoDslEngine(
			ITemplateResolver? templateResolver,
			IList<FileDescriptor>? protoFileDescriptors,
			params IQuavazoFunctionProvider[] functionProviders)
		{
			_compiler = new CelNuGetCompiler();
			_templates = templateResolver;

			var spec = DefaultSpec(protoFileDescriptors);
			foreach (var provider in functionProviders ?? Array.Empty<IQuavazoFunctionProvider>())
			{
				spec.WithFunctions(provider);
			}

			_env = _compiler.BuildEnvironment(spec);
		}

		/// <summary>
		/// Default spec registers every QUAVAZO function you used in the ANTLR+Dlib engine.
		/// </summary>
		public static CelEnvSpec DefaultSpec(IList<FileDescriptor>? fileDescriptors = null)
		{
			// Each function is declared with fixed argument types; overloads differ only in how
			// many arguments they take.
			var spec = new CelEnvSpec();

			void add(string name, Type[] argTypes)
			{
				spec.Funcs.Add(new CelFuncDecl
				{
					Name = name,
					ArgTypes = argTypes,
					Impl = args => QUAVAZOBuiltinFunctions.Invoke(name, args)
				});
			}
			
			// Only custom functions that aren't in standard CEL
			add("CURRENT_DATE_OFFSET", new[] { typeof(string), typeof(long) });
			add("CURRENT_DATE_OFFSET", new[] { typeof(long) });
			add("ANY", new[] { typeof(object) });
			add("ANY", new[] { typeof(object), typeof(string) });
			add("ContainsAny", new[] { typeof(object), typeof(object) });
			add("ContainsAny", new[] { typeof(object), typeof(object), typeof(string) });
			add("ContainsAll", new[] { typeof(object), typeof(object) });
			add("ContainsAll", new[] { typeof(object), typeof(object), typeof(string) });
			add("Contains", new[] { typeof(object), typeof(string) });
			add("Contains", new[] { typeof(object), typeof(string), typeof(string) });

			// Aggregate functions
			add("SUM", new[] { typeof(object), typeof(string) });
			add("AVG", new[] { typeof(object), typeof(string) });
			add("MIN", new[] { typeof(object), typeof(string) });
			add("MAX", new[] { typeof(object), typeof(string) });
			add("COUNT", new[] { typeof(object) });
			add("COUNT", new[] { typeof(object), typeof(string) });

			// Date/time functions
			add("DAYS_SINCE", new[] { typeof(object) });
			add("DAYS_UNTIL", new[] { typeof(object) });

            add("GetStartDateFromPeriod", new[] { typeof(string), typeof(long) });
			add("GetStartDateFromPeriod", new[] { typeof(string), typeof(string) });

			// Null or empty descriptor lists leave the spec's default empty list in place.
			if(fileDescriptors != null && fileDescriptors.Count > 0)
				spec.FileDescriptors = fileDescriptors;

			return spec;
		}

		/// <summary>
		/// The order matters: templates are resolved first so their output can be rewritten and
		/// lowercased before parsing.
		/// </summary>
		private ICelProgram Compile(string rawExpression, QuavazoEvaluationContext context)
		{
			if (string.IsNullOrWhiteSpace(rawExpression))
				throw new ArgumentNullException(nameof(rawExpression));

			var s = rawExpression;

			// 1) Resolve Handlebars if present, using same provider you used before
			if (_templates != null)
			{
				// e.g. "{{program.ProgramId}}" -> actual
				s = _templates.Resolve(rawExpression, context.ToHandlebarsContext());
			}

			// 2) Apply runtime preprocessor if any (e.g., default $.Property)
			var pre = context?.DefaultPropertyPreprocessor ?? _preprocessor;
			// A context-level preprocessor replaces the engine-level one; it does not run
			// alongside it.
			if (pre != null) s = pre.Transform(s);

			// 2.5) Lowercase string literals for case-insensitive comparisons
			// This allows "Overdue" == "overdue" to work correctly
			s = LowercaseStringLiterals(s);

			// 3) Compile + program
			var checkedExpr = _compiler.Compile(_env, s);
			return _compiler.Program(_env, checkedExpr);
		}

		/// <summary>
		/// Lowercases string literals in CEL expressions for case-insensitive comparisons.
		/// Matches single-quoted strings and lowercases their contents.
		/// </summary>
		private static string LowercaseStringLiterals(string expression)
		{
			if (string.IsNullOrEmpty(expression))
				return expression;

			// Match single-quoted strings: 'value'
			// This regex captures the opening quote, content, and closing quote separately
			return Regex.Replace(expression, @"'([^']*)'", m => "'" + m.Groups[1].Value.ToLowerInvariant() + "'");
		}

		/// <summary>
		/// Resolve Handlebars templates in a string and return the resulting string.
		/// </summary>
		public async Task<string?> ResolveHandlebarsAsync(string? template, QuavazoEvaluationContext context)
		{
			if (string.IsNullOrWhiteSpace(template))
				return template;

			if (_templates == null)
				return template;

			// The referenced paths are loaded into the context before rendering, so the template
			// sees loaded data.
			var paths = _templates.ExtractFieldPaths(template);
			if (paths.Count > 0)
				await context.EnsurePathsAsync(paths).ConfigureAwait(false);

			return _templates.Resolve(template, context.ToHandlebarsContext());
		}

		/// <summary>
		/// Pattern to detect a Handlebars expression that starts an argument (e.g., {{loyprogram}} or {{loyprogram.ProgramId}})
		/// </summary>
		private static readonly Regex SingleHandlebarsExpressionPattern = new(@"^\{\{([^{}#/>]+?)\}\}$", RegexOptions.Compiled);

		/// <summary>
		/// Recursively resolve Handlebars templates in any object structure.
		/// Preserves the raw value type for single-expression templates (e.g., "{{loyprogram}}" returns the DynamicEntity).
		/// </summary>
		public async Task<object?> ResolveHandlebarsInObjectAsync(object? value, QuavazoEvaluationContext context)
		{
			if (value == null)
				return null;

			// Handle string - resolve Handlebars within
			if (value is string stringValue)
			{
				// For single Handlebars expressions, return the raw value directly without string conversion
				var singleExprMatch = SingleHandlebarsExpressionPattern.Match(stringValue.Trim());
				// When the whole string is one {{path}}, the value itself is returned, such as a
				// dictionary or a number, rather than its text.
				if (singleExprMatch.Success)
				{
					var fieldName = singleExprMatch.Groups[1].Value.Trim();
					// First, try to get the raw value directly
					var rawValue = context.GetParameter(fieldName) ?? context.GetEntity(fieldName);
					// If the dotted path is not a parameter or entity, e.g.
					// "loyprogram.ProgramId", the path is resolved under its root "loyprogram".
					if (rawValue == null && fieldName.Contains('.'))
					{
						var dotIndex = fieldName.IndexOf('.');
						var rootName = fieldName.Substring(0, dotIndex);
						var remainder = fieldName.Substring(dotIndex + 1);

						var rootEntity = context.GetParameter(rootName) ?? context.GetEntity(rootName);
						if (rootEntity != null)
						{
							rawValue = FunctionHelpers.SimplePathResolve(rootEntity, remainder);
							if (rawValue != null && rawValue is not string)
								return await ResolveHandlebarsInObjectAsync(rawValue, context).ConfigureAwait(false);

							if (rawValue != null)
								return rawValue;

							// Root has no entity type code, so the path cannot be resolved further.
							if (!context.HasEntityTypeCode(rootName))
								return null;
						}
					}
					if (rawValue != null && rawValue is not string)
					{
						// Return raw value for non-string types (IDictionary, etc.)
						// Recursively wrap to ensure nested objects are wrapped
						return await ResolveHandlebarsInObjectAsync(rawValue, context).ConfigureAwait(false);
					}
				}

				return await ResolveHandlebarsAsync(stringValue, context).ConfigureAwait(false);
			}

			// Handle IDictionary<string, object?>
			if (value is IDictionary<string, object?> dict)
			{
				// The copies use default key comparison, so case-insensitive lookup from wrapped
				// inputs is not kept.
				var result = new Dictionary<string, object?>();
				foreach (var kvp in dict)
				{
					result[kvp.Key] = await ResolveHandlebarsInObjectAsync(kvp.Value, context).ConfigureAwait(false);
				}
				return result;
			}

			// Handle legacy IDictionary (non-generic)
			if (value is IDictionary nonGenericDict)
			{
				var result = new Dictionary<string, object?>();
				foreach (var key in nonGenericDict.Keys)
				{
					var keyStr = key?.ToString();
					if (keyStr != null)
					{
						result[keyStr] = await ResolveHandlebarsInObjectAsync(nonGenericDict[key], context).ConfigureAwait(false);
					}
				}
				return result;
			}

			// Handle JObject (Newtonsoft.Json dynamic object)
			if (value is JObject jObject)
			{
				var result = new Dictionary<string, object?>();
				foreach (var prop in jObject.Properties())
				{
					result[prop.Name] = await ResolveHandlebarsInObjectAsync(prop.Value, context).ConfigureAwait(false);
				}
				return result;
			}

			// Handle JArray (Newtonsoft.Json array)
			if (value is JArray jArray)
			{
				var result = new List<object?>();
				foreach (var item in jArray)
				{
					result.Add(await ResolveHandlebarsInObjectAsync(item, context).ConfigureAwait(false));
				}
				return result;
			}

			// Handle JValue (Newtonsoft.Json primitive)
			if (value is JValue jValue)
			{
				var innerValue = jValue.Value;
				if (innerValue is string jValStr)
					return await ResolveHandlebarsAsync(jValStr, context).ConfigureAwait(false);
				return innerValue;
			}

			// Handle IList or IEnumerable (arrays and lists)
			if (value is IList list && value is not string)
			{
				var result = new List<object?>();
				foreach (var item in list)
				{
					result.Add(await ResolveHandlebarsInObjectAsync(item, context).ConfigureAwait(false));
				}
				return result;
			}

			if (value is IEnumerable enumerable && value is not string)
			{
				var result = new List<object?>();
				foreach (var item in enumerable)
				{
					result.Add(await ResolveHandlebarsInObjectAsync(item, context).ConfigureAwait(false));
				}
				return result;
			}

			// Return as-is for other types (numbers, booleans, etc.)
			return value;
		}

		public object? Evaluate(string rawExpression, QuavazoEvaluationContext context)
		{
			var prog = Compile(rawExpression, context);
			var vars = context.ToCelVariables(); // EntityContext, AddedItems, RemovedItems, Params, Program, Entity
			return prog.Evaluate(vars);
		}

		/// <summary>
		/// Try to evaluate an expression, returning null on error instead of throwing.
		/// </summary>
		public object? TryEvaluate(string rawExpression, QuavazoEvaluationContext context)
		{
			try
			{
				var prog = Compile(rawExpression, context);
				var vars = context.ToCelVariables();
				return prog.Evaluate(vars);
			}
			catch
			{
				return null;
			}
		}

		public bool EvaluateBool(string rawExpression, QuavazoEvaluationContext context)
		{
			var result = Evaluate(rawExpression, context);
			// Any result that is not a bool, including null, counts as false.
			return result is bool b && b;
		}

		public async Task<bool> EvaluateDslConditionsAsync(DSLConditions conditions, QuavazoEvaluationContext context)
		{
			if (conditions == null)
				return true;

			// Every path and identifier across all three groups is loaded up front, in one call,
			// before anything is evaluated.
			if (_templates != null && context != null)
			{
				var scan = DSLConditionsFieldScanner.Extract(conditions, _templates);
				var allPaths = scan.HandlebarPaths.Concat(scan.Identifiers).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
				if (allPaths.Count > 0)
				{
					await context.EnsurePathsAsync(allPaths).ConfigureAwait(false);
				}
			}

			// Empty or null groups pass; All short-circuits on the first failure, then Any and
			// None are checked.
			if (conditions.All?.Count > 0)
			{
				var allPass = conditions.All.All(expr => EvaluateExpressionSafe(expr, context));
				if (!allPass) return false;
			}

			if (conditions.Any?.Count > 0)
			{
				var anyPass = conditions.Any.Any(expr => EvaluateExpressionSafe(expr, context));
				if (!anyPass) return false;
			}

			if (conditions.None?.Count > 0)
			{
				// The None group fails as soon as any of its expressions is true.
				var nonePass = conditions.None.Any(expr => EvaluateExpressionSafe(expr, context));
				if (nonePass) return false;
			}

			return true;
		}

		public async Task<ConditionEvaluationReport> EvaluateDslConditionsWithReportAsync(DSLConditions conditions, QuavazoEvaluationContext context)
		{
			var report = new ConditionEvaluationReport();
			if (conditions == null)
			{
				report.Passed = true;
				return report;
			}

			if (_templates != null && context != null)
			{
				var scan = DSLConditionsFieldScanner.Extract(conditions, _templates);
				var allPaths = scan.HandlebarPaths.Concat(scan.Identifiers).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
				if (allPaths.Count > 0)
				{
					await context.EnsurePathsAsync(allPaths).ConfigureAwait(false);
				}
			}

			// Unlike EvaluateDslConditionsAsync, this evaluates every All and None expression so
			// that all failures are listed. Null groups pass, as there.
			foreach (var expr in conditions.All ?? Enumerable.Empty<string>())
			{
				if (!EvaluateExpressionSafe(expr, context))
					report.FailedAll.Add(expr);
			}

			// An empty or null Any group counts as passed.
			bool anyPassed = (conditions.Any?.Count ?? 0) == 0;
			foreach (var expr in conditions.Any ?? Enumerable.Empty<string>())
			{
				if (EvaluateExpressionSafe(expr, context))
				{
					anyPassed = true;
					break;
				}

				report.FailedAny.Add(expr);
			}

			// Expressions before the passing one are recorded first, so the list is cleared once
			// any expression passes.
			if (anyPassed)
				report.FailedAny.Clear();

			foreach (var expr in conditions.None ?? Enumerable.Empty<string>())
			{
				if (EvaluateExpressionSafe(expr, context))
					report.FailedNone.Add(expr);
			}

			report.Passed =
				report.FailedAll.Count == 0 &&
				anyPassed &&
				report.FailedNone.Count == 0;

			return report;
		}

		/// <summary>
		/// Evaluate an expression safely, returning false if evaluation fails.
		/// </summary>
		private bool EvaluateExpressionSafe(string expression, QuavazoEvaluationContext context)
		{
			// Compile errors, evaluation errors and non-bool results all count as a failed
			// condition.
			try
			{
				var result = Evaluate(expression, context);
				return result is bool b && b;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Validate that an expression compiles without error.
		/// </summary>
		public void ValidateExpression(string rawExpression)
		{
			if (string.IsNullOrWhiteSpace(rawExpression))
				throw new ArgumentNullException(nameof(rawExpression));

			// Templates become identifiers such as _hb_program_LoyProgramId, so the check needs no
			// context. The runtime preprocessor is not applied here.
			var s = ReplaceHandlebarsWithPlaceholders(rawExpression);

			// Lowercase string literals for case-insensitive comparisons
			s = LowercaseStringLiterals(s);

			// Compile to validate syntax
			var checkedExpr = _compiler.Compile(_env, s);
			_ = _compiler.Program(_env, checkedExpr);
		}

		/// <summary>
		/// Replace Handlebars expressions with placeholder values for validation.
		/// This allows validating "{{program.LoyProgramId}} != null" without actual entity context.
		/// </summary>
		private static string ReplaceHandlebarsWithPlaceholders(string expression)
		{
			// Replace {{...}} with a placeholder that compiles fine
			// For example: {{program.LoyProgramId}} becomes _hb_program_LoyProgramId
			return Regex.Replace(expression, @"\{\{([^{}]+?)\}\}", m =>
			{
				var expr = m.Groups[1].Value.Trim();
				// Replace dots and spaces with underscores for valid CEL identifiers
				var safe = expr.Replace(".", "_").Replace(" ", "_");
				return "_hb_" + safe;
			});
		}

		// Optional: allow user to recreate environment with extra variables (e.g., strongly typed "Program/Entity" with specific descriptors)
		public void RebuildEnvironment(CelEnvSpec spec)
		{
			if (spec == null) throw new ArgumentNullException(nameof(spec));
			// This replaces the whole environment, so functions registered from the earlier spec
			// are kept only if the new spec declares them again.
			_env = _compiler.BuildEnvironment(spec);
		}
	}
}
