/*
 * Holds one entity's reference to a data-dictionary field, with optional overrides that
 * ResolveField fills from the resolved field definition. Equality, hashing and ordering use Code
 * alone.
 */
using lorlaVel.Entities;
using System;
using System.Text.Json.Serialization;
using QUAVAZO.Common;
using YamlDotNet.Serialization;

namespace QUAVAZO.DataDictionary
{
	public class FieldReference : IFieldReference, IComparable, IComparable<FieldReference>, IEquatable<FieldReference>, ICloneable
	{
		public string				Code				{ get; set; }

		public FieldUsage?			Usage				{ get; set; }

		public bool					Required			{ get; set; }

		public bool					Tier1Cached			{ get; set; }

		public bool?				Searchable			{ get; set; }

		public bool?				Sortable			{ get; set; }

		public int?					Width				{ get; set; }

		public string				Label				{ get; set; }

		public string				HelpText			{ get; set; }

		public FieldSource	 		Source				{ get; set; }

		public string				Entity				{ get; set; }

		public string				EntityField			{ get; set; }

		public SingleOrList			Default				{ get; set; }

		public FieldType?			Type				{ get; set; }

		public string				Target				{ get; set; }

		public int?					FieldNumber			{ get; set; }


		/// <summary>
		/// Can only be set by ResolveField, so it stays null until a field is resolved.
		/// </summary>
		public EntityDefinition		ChildEntity			{ get; private set;	}

		[JsonIgnore, YamlIgnore]
		public FieldDefinition		ResolvedField		{ get; set;	}

		public FieldReference()
		{
			Source			= FieldSource.Property;
		}

		/// <summary>
		/// Label, HelpText and Searchable are copied from the field only where they are still null,
		/// so values set on the reference win. Tier1Cached can be switched off here but is never
		/// switched on.
		/// </summary>
		public void ResolveField(FieldDefinition field)
		{
			if (!field.Tier1Capable)
				Tier1Cached = false;
			Searchable		= Searchable ?? field.Searchable;
			Label			= Label ?? field.Label;
			HelpText		= HelpText ?? field.HelpText;

			ResolvedField	= field;
			ChildEntity		= field.ChildEntity;
		}

		public override bool Equals(object obj)
		{
			var f = obj as FieldReference;
			return (f != null) && Equals(f);
		}

		public override int GetHashCode()
		{
			// Throws when Code is null.
			return (Code.GetHashCode());
		}

		public bool Equals(FieldReference obj)
		{
			return (Code == obj?.Code);
		}

		public int CompareTo(object other)
		{
			return CompareTo(other as FieldReference);
		}

		public int CompareTo(FieldReference other)
		{
			// A null other compares as smaller, because any string is greater than null.
			return (Code.CompareTo(other?.Code));
		}

		public object Clone()
		{
			// Shallow copy, so reference-typed properties still point to the same objects as the
			// original.
			return (MemberwiseClone());
		}
	}
}
