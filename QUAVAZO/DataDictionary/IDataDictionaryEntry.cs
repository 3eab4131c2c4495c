/*
 * Common descriptive fields for data dictionary entries: name, description, handlebar, label and
 * help text.
 */
using lorlaVel;
using lorlaVel.Entities;

namespace QUAVAZO.DataDictionary;

public interface IDataDictionaryEntry : IReferenceEntity
{
    string? Name { get; set; }
    string? Description { get; set; }
    string? Handlebar { get; set; }
    string? Label { get; set; }
    string? HelpText { get; set; }
}
