using QUAVAZO.DSL.Runtime;
using QUAVAZO.DataDictionary;

namespace QUAVAZO.Validation
{
	/// <summary>
	/// A definition validator that holds an instance of the QUAVAZO DSL engine. Validates DSL expressions
	/// in DSLConditions: syntax, unknown entities and invalid entity field references — without evaluating them.
	/// </summary>
	public class DslValidator
	{
		private readonly QuavazoDslEngine _engine;
		private readonly QUAVAZODataDictionary _dataDictionary;

		/// <summary>
		/// Constructs a DslValidator. Entity and field resolution use the loaded
		/// <paramref name="dataDictionary"/> — dotted references are checked against field/relationship
		/// definitions, and the data dictionary's functions are registered with the engine.
		/// </summary>
		public DslValidator(QUAVAZODataDictionary dataDictionary)
		{
			// A null dictionary is rejected up front, since every reference check depends on it.
			_dataDictionary = dataDictionary ?? throw new System.ArgumentNullException(nameof(dataDictionary));

			// Create a validation-only engine (no template resolver needed for DSL-only expression validation).
			// Register data dictionary functions so validation accepts them.
			var spec = QuavazoDslEngine.DefaultSpec();
			// Functions must be in the spec before the engine is built; registering them later
			// would not reach the engine.
			RegisterDataDictionaryFunctions(spec, dataDictionary);

			_engine = new QuavazoDslEngine(spec: spec);
		}

		/// <summary>
		/// Validates all DSL expressions in a DSLConditions object (all, any, none lists).
		/// </summary>
		public void ValidateConditions(DSL.DSLConditions conditions, string pathPrefix, ValidationResponse response)
		{
			if (conditions == null) return;

			ValidateExpressionList(conditions.All, "all", pathPrefix, response);
			ValidateExpressionList(conditions.Any, "any", pathPrefix, response);
			ValidateExpressionList(conditions.None, "none", pathPrefix, response);
		}

		/// <summary>
		/// Validates each expression in an expression list.
		/// </summary>
		private void ValidateExpressionList(List<string> expressions, string listName, string pathPrefix, ValidationResponse response)
		{
			if (expressions == null) return;

			for (int i = 0; i < expressions.Count; i++)
			{
				var expr = expressions[i];
				// Blank entries are skipped, but the index i still counts them, so paths keep
				// matching the source list positions.
				if (string.IsNullOrWhiteSpace(expr)) continue;

				var path = $"{pathPrefix}.conditions.{listName}[{i}]";
				ValidateExpression(expr, path, response);
			}
		}

		/// <summary>
		/// Validates a single DSL expression: syntax via the engine, then field references via
		/// dotted-chain walking against the data dictionary.
		/// </summary>
		private void ValidateExpression(string expr, string path, ValidationResponse response)
		{
			// Step 1: Check syntax
			try
			{
				// A syntax error stops here, so one bad expression gives one syntax error instead
				// of extra reference errors.
				_engine.ValidateExpression(expr);
			}
			catch (Exception ex)
			{
				response.AddError(ValidationErrorCode.InvalidDslSyntax,
					$"DSL expression '{expr}': {ex.Message}", path);
				return;
			}

			// Step 2: Extract identifiers and validate entity/field references
			var scanResult = DSL.DSLConditionsFieldScanner.Extract(new DSL.DSLConditions
			{
				All = new List<string> { expr }
			});

			foreach (var identifier in scanResult.Identifiers)
			{
				var parts = identifier.Split('.');
				// Only the first two segments are checked; in "a.b.c", "c" is never validated.
				if (parts.Length < 2) continue; // simple variables — can't validate statically

				var entityName = parts[0];
				var fieldName = parts[1];

				// Check if the first identifier is a known entity
				var entity = _dataDictionary.Entities.FirstOrDefault(e => e.Key.Equals(entityName, StringComparison.OrdinalIgnoreCase)).Value;
				if (entity != null)
				{
					// Dynamic entities can have any field — skip field-existence checks
					if (entity.DynamicFields)
						continue;

					// Check if the field or relationship exists on the entity
					var hasField = entity.Fields.Keys.Any(k => k.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
					var hasRelationship = entity.Relationships != null && entity.Relationships.Keys.Any(k => k.Equals(fieldName, StringComparison.OrdinalIgnoreCase));

					if (!hasField && !hasRelationship)
					{
						response.AddError(ValidationErrorCode.InvalidDslReference,
							$"Entity '{entityName}' does not have field or relationship '{fieldName}'.",
							path: path,
							suggestion: $"Check the data dictionary for valid fields and relationships on '{entityName}'.");
					}
				}
				else
				{
					// Special variables and the engine's own "param" map are accepted by their first
					// segment alone; their members are not checked.
					if (entityName == "param" || _dataDictionary.SystemVariables.Keys.Any(k => k.Equals(entityName, StringComparison.OrdinalIgnoreCase)))
						continue;

					// Unknown entity — report it
					response.AddError(ValidationErrorCode.InvalidDslReference,
						$"Unknown entity '{entityName}' in expression.",
						path: path);
				}
			}
		}

		/// <summary>
		/// Registers data-dictionary functions into the DSL engine's env spec as always-null-returning impls so
		/// validation accepts calls to them.
		/// </summary>
		private static void RegisterDataDictionaryFunctions(CelEnvSpec spec, QUAVAZODataDictionary dataDictionary)
		{
			// With no functions, expressions calling any dictionary function fail the syntax step.
			if (dataDictionary.Functions == null) return;

			foreach (var f in dataDictionary.Functions.Values)
			{
				// Each overload becomes its own declaration; all arguments are typed object, so
				// only the count of arguments is constrained.
				if (f.Overloads is { Count: > 0 })
				{
					foreach (var overload in f.Overloads)
					{
						spec.Funcs.Add(new CelFuncDecl
						{
							Name = f.Code,
							ArgTypes = overload.Parameters?.Select(_ => typeof(object)).ToArray() ?? Type.EmptyTypes,
							Impl = static _ => null
						});
					}
				}
				else
				{
					// A function with no overloads is declared as taking no arguments.
					spec.Funcs.Add(new CelFuncDecl
					{
						Name = f.Code,
						ArgTypes = Type.EmptyTypes,
						Impl = static _ => null
					});
				}
			}
		}
	}
}
