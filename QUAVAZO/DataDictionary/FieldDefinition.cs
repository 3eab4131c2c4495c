/*
 * Defines a data dictionary field whose identity is its Code alone: equality, hashing and ordering
 * all read only Code, so two definitions with the same code but different types count as equal.
 * ChildEntity can only be given through the constructor.
 */
using lorlaVel.Entities;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;
using YamlDotNet.Serialization;
using System.ComponentModel.DataAnnotations;
using QUAVAZO.DataDictionary.Serialization;
using QUAVAZO.Common;

namespace QUAVAZO.DataDictionary
{
	public partial class FieldDefinition : IFieldDefinition, IComparable, IComparable<FieldDefinition>, IEquatable<FieldDefinition>
	{
		public FieldDefinition() { }

		public FieldDefinition(string code, FieldType fieldType, EntityDefinition childEntity = null)
		{
			Code		= code;
			Type		= fieldType;
			// The handlebar starts as the code itself.
			Handlebar	= code;
			ChildEntity	= childEntity;
		}

		public string			Code				{ get; set; }

		public FieldType		Type				{ get; set; }

		public FieldFormat?		Format				{ get; set; }

		public bool				Searchable			{ get; set; }

		public bool				Tier1Capable		{ get; set; }

		public string			Handlebar			{ get; set; }

		public List<string>		Aliases				{ get; set; }

		public string			Label				{ get; set; }

		public string			Name				{ get; set; }

		public string			HelpText			{ get; set; }

		public string			Description			{ get; set; }

		public string			Target				{ get; set; }

		public string			ModelField			{ get; set; }

		public EntityDefinition	ChildEntity			{ get; private set;	}

		public override bool Equals(object obj)
		{
			var f = obj as FieldDefinition;
			return (f != null) && Equals(f);
		}

		public override int GetHashCode()
		{
			// Code must be set before the object is hashed, for example as a dictionary key or set
			// member.
			return (Code.GetHashCode());
		}

		public bool Equals(FieldDefinition obj)
		{
			return (Code == obj?.Code);
		}

		public int CompareTo(object other)
		{
			return CompareTo(other as FieldDefinition);
		}

		public int CompareTo(FieldDefinition other)
		{
			// Culture-sensitive string comparison; a null other gives a positive result, so null
			// sorts first.
			return (Code.CompareTo(other?.Code));
		}
	}
}
