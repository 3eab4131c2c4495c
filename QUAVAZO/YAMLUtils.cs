using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using YamlDotNet.Core;
using QUAVAZO.DataDictionary;
using QUAVAZO.Resources;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using QUAVAZO.Common;
using QUAVAZO.Elements;
using QUAVAZO.Validation;
using static lorlaVel.Extensions.StringExtensions;


namespace QUAVAZO
{
    /// <summary>
    /// Carries a parsed YAML document together with the original YAML text and metadata.
    /// Used by <see cref="QUAVAZOFileManager.ReadAndValidateQUAVAZOFile(string)"/> to preserve comment-stripped
    /// YAML and to label each document by its source.
    /// </summary>
    public class ParsedYamlDocument
    {
        /// <summary>The deserialized QUAVAZO config object.</summary>
        public QUAVAZOConfig Config { get; set; }

        /// <summary>The JSON representation used for deserialization.</summary>
        public string JsonContent { get; set; }

        /// <summary>The original (comment-stripped) YAML content of this document.</summary>
        public string YamlContent { get; set; }

        /// <summary>Human-readable label identifying this document (e.g. "Element: StandAlone").</summary>
        public string SourceLabel { get; set; }
    }

    public class QUAVAZOFileManager
    {

        /// <summary>
        /// Multiline makes ^ and $ match at each line, so only a line holding "---" plus trailing
        /// whitespace splits documents; "--- !tag" or an indented "---" does not.
        /// </summary>
        private static readonly Regex YamlDocumentSeparator = new(@"^---\s*$", RegexOptions.Multiline);

        public static readonly IDeserializer Deserializer = new DeserializerBuilder()
            .WithNamingConvention(CamelCaseNamingConvention.Instance)
            .IgnoreUnmatchedProperties()
            .Build();

        public static readonly ISerializer Serializer = new SerializerBuilder()
            .WithNamingConvention(CamelCaseNamingConvention.Instance)
            .Build();

        /// <summary>
        /// Splits a multi-document YAML string into individual document strings.
        /// Documents are separated by lines containing only "---".
        /// Returns documents that have non-whitespace content.
        /// </summary>
        public static List<string> SplitYamlDocuments(string yamlContent)
        {
            // Trimming and dropping blank pieces means leading, trailing or doubled separators
            // yield no empty documents, and empty input gives an empty list.
            return YamlDocumentSeparator
                .Split(yamlContent)
                .Select(doc => doc.Trim())
                .Where(doc => !string.IsNullOrWhiteSpace(doc))
                .ToList();
        }

        /// <summary>
        /// Splits a multi-document YAML string into individual documents, converts each to JSON,
        /// and deserializes each into a <see cref="QUAVAZOConfig"/>.
        /// </summary>
        /// <param name="yamlContent">The full YAML content (may contain multiple documents).</param>
        /// <param name="fileName">Optional file path for better error messages.</param>
        /// <returns>A list of parsed YAML documents with their configs and source information.</returns>
        /// <exception cref="QUAVAZOException">If any document cannot be parsed.</exception>
        public static List<ParsedYamlDocument> ParseYamlDocuments(string yamlContent, string fileName = null)
        {
            // Documents are returned in file order, one entry per non-blank document.
            var results = new List<ParsedYamlDocument>();

            // Strip comments BEFORE splitting to prevent "---" inside comments from creating false document breaks
            yamlContent = StripYamlComments(yamlContent);

            var documents = SplitYamlDocuments(yamlContent);

            foreach (var doc in documents)
            {
                if (doc.IsNullOrWhiteSpace()) continue;

                string jsonDoc;
                try
                {
                    jsonDoc = ConvertYamlToJson(doc);
                }
                catch (YamlException yamlEx)
                {
                    // The line numbers in the error refer to this single comment-stripped
                    // document, not to the whole file.
                    var formattedError = FormatYamlError(yamlEx, doc, fileName);
                    throw new QUAVAZOException(yamlEx, formattedError);
                }

                // Deserialization may yield null, for example for a document of just "null"; the
                // entry is still added with a null Config.
                var config = JsonConvert.DeserializeObject<QUAVAZOConfig>(jsonDoc, QUAVAZOSettings.Json);
                var docCode = config?.Definition?.Code;
                // The label is "Type: Code" when a code exists, otherwise just the type, and null
                // when the config is null.
                var sourceLabel = config is not null && !string.IsNullOrEmpty(docCode)
                    ? $"{config.Type}: {docCode}"
                    : config?.Type;

                results.Add(new ParsedYamlDocument
                {
                    Config = config,
                    JsonContent = jsonDoc,
                    YamlContent = doc,
                    SourceLabel = sourceLabel
                });
            }

            return results;
        }

        /// <summary>
        /// Validates that the config has valid header fields (quavazoVersion and type).
        /// </summary>
        public static void ValidateConfigHeader(QUAVAZOConfig config, ValidationResponse response)
        {
            if (config is null)
            {
                // A null config is reported once and no header checks follow.
                response.AddError(ValidationErrorCode.MissingSection, "Unable to parse yaml document.");
                return;
            }

            if (string.IsNullOrWhiteSpace(config.quavazoVersion))
            {
                response.AddError(ValidationErrorCode.MissingRequiredField,
                    "quavazoVersion is required.", path: "quavazoVersion");
            }
            else if (config.quavazoVersion != "1.0")
            {
                // The version must match "1.0" exactly; "1", "1.00" or " 1.0" are rejected.
                response.AddError(ValidationErrorCode.InvalidFieldValue,
                    $"quavazoVersion '{config.quavazoVersion}' is not supported. Expected '1.0'.", path: "quavazoVersion");
            }

            // Type is checked independently, so a document can report a version error and a type
            // error together.
            if (string.IsNullOrWhiteSpace(config?.Type))
            {
                response.AddError(ValidationErrorCode.MissingRequiredField,
                    "type is required.", path: "type");
            }
        }

        /// <summary>
        /// Strips YAML comment-only lines and trailing comments from raw YAML text.
        /// This must be called before YAML→JSON conversion because YamlDotNet's
        /// deserializer-to-serializer pipeline does not reliably preserve comments
        /// attached to scalar values.
        /// </summary>
        public static string StripYamlComments(string yaml)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(yaml)) return yaml;

            var lines = new List<string>();
            foreach (var line in yaml.Split('\n'))
            {
                // Remove trailing \r for consistent comment detection
                var cleanLine = line.TrimEnd('\r');

                // Preserve the line but remove any comment portion
                var stripped = StripCommentFromLine(cleanLine);
                // Lines that held only a comment disappear entirely, while blank lines are kept as
                // empty strings; a "#" line between two "---" lines therefore collapses them.
                if (stripped.Length > 0 || cleanLine.Trim().Length == 0)
                {
                    lines.Add(stripped);
                }
            }
            // Output always uses "\n"; any "\r" from CRLF input has been removed.
            return string.Join("\n", lines);
        }

        /// <summary>
        /// Removes a YAML comment from a single line, being careful to respect
        /// quoted strings and escaped hash characters.
        /// </summary>
        static string StripCommentFromLine(string line)
        {
            if (string.IsNullOrEmpty(line)) return line;

            // Check if the line is entirely a comment (with optional leading whitespace)
            var trimmedStart = line.TrimStart();
            // A leading "#" after any indentation makes the whole line a comment, even inside a
            // block scalar.
            if (trimmedStart.Length > 0 && trimmedStart[0] == '#')
                return string.Empty;

            // Find the first # that is not inside quotes and not preceded by a backslash
            var commentStart = FindCommentStart(line);
            if (commentStart >= 0)
                return line.Substring(0, commentStart).TrimEnd();

            return line;
        }

        /// <summary>
        /// Finds the character index of the start of a trailing comment, or -1 if none.
        /// Respects single and double quoted strings, and escaped sequences.
        /// </summary>
        static int FindCommentStart(string line)
        {
            // Quote state is per line, so a quoted string spanning lines is not tracked.
            bool inSingleQuote = false;
            bool inDoubleQuote = false;
            for (int i = 0; i < line.Length; i++)
            {
                var ch = line[i];

                // Skip characters preceded by a backslash inside quoted strings
                if (i > 0 && line[i - 1] == '\\' && (inSingleQuote || inDoubleQuote))
                    continue;

                // Apostrophes also toggle single-quote state outside quoted values, so in "it's #
                // x" the "#" is treated as quoted and the comment is kept.
                if (ch == '\'' && !inDoubleQuote)
                    inSingleQuote = !inSingleQuote;
                else if (ch == '"' && !inSingleQuote)
                    inDoubleQuote = !inDoubleQuote;
                // As in YAML, a "#" starts a comment only after whitespace.
                else if (ch == '#' && !inSingleQuote && !inDoubleQuote && char.IsWhiteSpace(line[i - 1]))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Reads a QUAVAZO yaml file from the specified path and parses its documents.
        /// Resolves manifest file lists and merges their contents.
        /// </summary>
        /// <param name="fileName">The path to the yaml file.</param>
        /// <returns>The yaml content as a string.</returns>
        /// <exception cref="System.IO.FileNotFoundException">Thrown when the specified file does not exist.</exception>
        /// <exception cref="QUAVAZOException">Thrown when the yaml content cannot be parsed.</exception>
        public static string ReadAndValidateQUAVAZOFile(string fileName) =>
            ReadAndValidateQUAVAZOFile(fileName, new HashSet<string>(StringComparer.OrdinalIgnoreCase));

        /// <summary>
        /// visitedFiles holds full paths compared case-insensitively, so a file reached twice,
        /// including through a cycle of manifests, is read once and the later visit contributes
        /// nothing.
        /// </summary>
        private static string ReadAndValidateQUAVAZOFile(string fileName, HashSet<string> visitedFiles)
        {
            // Normalize the path to prevent duplicate processing via different relative paths
            var normalizedPath = Path.GetFullPath(fileName);
            // The path is recorded before the existence check, so a missing file is marked as
            // visited even though it throws.
            if (!visitedFiles.Add(normalizedPath))
                return string.Empty;

            if (!File.Exists(fileName))
                throw new FileNotFoundException("File not found.", fileName);

            var filesProcessed = false;

            try
            {
                // 0. Read and parse multi-document YAML
                var yamlContent = File.ReadAllText(fileName);
                var parsedDocs = ParseYamlDocuments(yamlContent, fileName);

                // 1. Build the combined YAML from all parsed documents
                var combinedYaml = new System.Text.StringBuilder();

                foreach (var doc in parsedDocs)
                {
                    var config = doc.Config;

                    // Any document whose config is null fails the whole file.
                    if (config == null) // Empty doc
                        throw new QUAVAZOException("Unable to parse yaml file.");

                    // A manifest definition lists further files to process
                    var hasFiles = config.Definition is IVSFManifest;

                    if (hasFiles)
                    {
                        // Manifest: keep this document as-is
                        combinedYaml.AppendLine(doc.YamlContent);
                        // Every appended document is followed by "---", so the combined text ends
                        // with a separator; SplitYamlDocuments drops the empty tail.
                        combinedYaml.AppendLine("---");

                        var baseDirectory = Path.GetDirectoryName(normalizedPath);
                        // Relative manifest entries resolve against the manifest's own directory,
                        // not the working directory.
                        var expandedPaths = ExpandFilePaths(((IVSFManifest)config.Definition).Files, baseDirectory);

                        Console.WriteLine("  Files To Process:");
                        Console.WriteLine("  =========================");

                        foreach (var filePath in expandedPaths)
                        {
                            // Resolve to absolute path for recursive processing and check for existence
                            var absolutePath = Path.IsPathRooted(filePath) ? filePath : Path.Combine(baseDirectory, filePath);
                            // Missing listed files only produce a warning and are skipped.
                            if (!File.Exists(absolutePath))
                            {
                                Console.WriteLine($"Warning: File not found: {absolutePath}");
                                continue;
                            }

                            // Show a relative path in output for readability
                            var displayPath = absolutePath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase)
                                ? absolutePath.Substring(baseDirectory.Length).TrimStart(Path.DirectorySeparatorChar)
                                : absolutePath;
                            Console.WriteLine($"  {displayPath}");

                            // Children are resolved depth-first and inlined after the manifest
                            // document, in list order.
                            var childYaml = ReadAndValidateQUAVAZOFile(absolutePath, visitedFiles);
                            if (!string.IsNullOrWhiteSpace(childYaml))
                            {
                                combinedYaml.AppendLine(childYaml);
                                combinedYaml.AppendLine("---");
                            }
                        }

                        filesProcessed = true;
                    }
                    else
                    {
                        // Non-manifest: accumulate original YAML content with separator
                        combinedYaml.AppendLine(doc.YamlContent);
                        combinedYaml.AppendLine("---");
                    }
                }

                // Without a manifest the raw file text, comments included, is returned instead of
                // the stripped documents.
                if (!filesProcessed)
                    return yamlContent;

                return combinedYaml.ToString();
            }
            catch (YamlDotNet.Core.YamlException yamlEx)
            {
                // The file is re-read in full, so line numbers in this message count from the raw
                // file, not the stripped document.
                var content = File.ReadAllText(fileName);
                var formattedError = FormatYamlError(yamlEx, content, fileName);
                throw new QUAVAZOException(yamlEx, formattedError);
            }
            catch (Exception ex) when (ex is not QUAVAZOException)
            {
                var message = $"Unable to load yaml configuration from {fileName}. {ex.Message}";
                Console.WriteLine(message);
                throw;
            }
        }

        /// <summary>
        /// Expands file paths that may contain wildcards or be directories.
        /// Supports:
        /// - Simple file paths (relative or absolute)
        /// - Directory paths (returns all .yaml files in directory)
        /// - Wildcard patterns (e.g., "Screens/*.yaml")
        /// </summary>
        /// <param name="filePaths">Collection of file paths or patterns to expand.</param>
        /// <param name="baseDirectory">The base directory for resolving relative paths.</param>
        /// <returns>List of fully qualified file paths.</returns>
        public static List<string> ExpandFilePaths(List<string> filePaths, string baseDirectory)
        {
            var expandedPaths = new List<string>();

            // A null list throws here.
            foreach (var filePath in filePaths)
            {
                // Normalize path separators: replace "/" with OS-specific separator
                var normalizedPath = filePath.Replace("/", Path.DirectorySeparatorChar.ToString());

                // Path.Combine ignores baseDirectory when the entry is rooted, so absolute entries
                // stay absolute.
                var fullPath = Path.Combine(baseDirectory, normalizedPath);
                var fileName = Path.GetFileName(normalizedPath);

                // Check if path contains wildcards (* or ?)
                if (fileName.Contains("*") || fileName.Contains("?"))
                {
                    // Extract directory from full path, or use base directory if none specified
                    var searchDirectory = Path.GetDirectoryName(fullPath);
                    if (string.IsNullOrEmpty(searchDirectory))
                    {
                        searchDirectory = baseDirectory;
                    }

                    // Expand wildcard pattern
                    if (Directory.Exists(searchDirectory))
                    {
                        // Matching is non-recursive; results come in file-system order.
                        var matchedFiles = Directory.GetFiles(searchDirectory, fileName);
                        expandedPaths.AddRange(matchedFiles);
                    }
                    else
                    {
                        Console.WriteLine($"Warning: Directory does not exist - {searchDirectory}");
                    }
                }
                // Check if it's a directory - treat as wildcard for all .yaml files
                else if (Directory.Exists(fullPath))
                {
                    // Only the top level is searched, and only for "*.yaml" names; ".yml" files
                    // are not picked up by a directory entry.
                    var yamlFiles = Directory.GetFiles(fullPath, "*.yaml");
                    expandedPaths.AddRange(yamlFiles);
                }
                else
                {
                    // Simple file path
                    expandedPaths.Add(fullPath);
                }
            }

            return expandedPaths;
        }

        /// <summary>
        /// Creates a user-friendly error message from a YamlException with context.
        /// </summary>
        public static string FormatYamlError(YamlException yamlEx, string yamlContent, string? fileName = null)
        {
            var lines = yamlContent.Split('\n');
            // YamlDotNet marks positions from 1, which is what the 1-based display loop below
            // assumes.
            var lineNumber = yamlEx.Start.Line;

            var contextLines = new System.Text.StringBuilder();

            // Header with file name and error location
            var filePrefix = string.IsNullOrEmpty(fileName) ? "" : $" in '{fileName}'";
            contextLines.AppendLine($"YAML parse error{filePrefix} at line {lineNumber}, column {yamlEx.Start.Column}: {yamlEx.InnerException?.Message ?? yamlEx.Message}");
            contextLines.AppendLine();

            // Show context around error (3 lines before and after)
            var startLine = Math.Max(1, lineNumber - 3);
            var endLine = Math.Min(lines.Length, lineNumber + 3);

            for (var i = startLine; i <= endLine; i++)
            {
                var marker = i == lineNumber ? " >> " : "    ";
                // i is 1-based, so the line is read at i - 1.
                contextLines.AppendLine($"{marker}{i,4} | {lines[i - 1].TrimEnd('\r')}");
            }

            return contextLines.ToString();
        }

        /// <summary>
        /// Analyzes a multi-document YAML string and returns a summary of document types.
        /// Documents are classified as Elements, DataDictionary, or Resources based on their type.
        /// </summary>
        public static DocumentSummary GetDocumentSummary(string yamlContent)
        {
            var summary = new DocumentSummary();
            // Comments are stripped first, as in ParseYamlDocuments, so a comment alone is no document.
            var documents = SplitYamlDocuments(StripYamlComments(yamlContent));

            foreach (var doc in documents)
            {
                try
                {
                    var yamlObj = Deserializer.Deserialize<object>(new StringReader(doc));
                    var jsonDoc = JsonConvert.SerializeObject(yamlObj, QUAVAZOSettings.Json);
                    var config = JsonConvert.DeserializeObject<QUAVAZOConfig>(jsonDoc, QUAVAZOSettings.Json);

                    if (config?.Definition is QUAVAZOElement)
                        summary.Elements++;
                    else if (config?.Definition is QUAVAZODataDictionary dd)
                    {
                        summary.DataDictionary++;
                        summary.DDEnumTypes += dd.EnumTypes?.Count ?? 0;
                        summary.DDObjectTypes += dd.ObjectTypes?.Count ?? 0;
                        summary.DDFields += dd.Fields?.Count ?? 0;
                        summary.DDEntities += dd.Entities?.Count ?? 0;
                    }
                    else if (config?.Definition is QUAVAZOResource)
                        summary.Resources++;
                    else
                        summary.Other++;
                }
                catch
                {
                    // Any failure, not only YAML errors, is counted as an error instead of
                    // stopping the summary.
                    summary.Errors++;
                }
            }

            return summary;
        }

        /// <summary>
        /// Converts a YAML document to JSON.
        /// Note: Comments are stripped before conversion because YamlDotNet's deserializer-to-serializer pipeline
        /// does not reliably preserve comments attached to scalar values.
        /// </summary>
        public static string ConvertYamlToJson(string yamlDocument)
        {
            // Parse YAML to object, then serialize to JSON
            var yamlObject = Deserializer.Deserialize<object>(new StringReader(yamlDocument));
            // Round-tripping through a plain object graph lets QUAVAZOSettings.Json apply its own
            // converters to select the concrete definition type.
            return JsonConvert.SerializeObject(yamlObject, QUAVAZOSettings.Json);
        }
    }

    /// <summary>
    /// Represents a summary of document types from a multi-document YAML string.
    /// </summary>
    public class DocumentSummary
    {
        /// <summary>Number of Element definition documents found.</summary>
        public int Elements { get; set; }

        /// <summary>Number of Data Dictionary documents found.</summary>
        public int DataDictionary { get; set; }

        /// <summary>Number of Enum Types defined across all Data Dictionary documents.</summary>
        public int DDEnumTypes { get; set; }

        /// <summary>Number of Object Types defined across all Data Dictionary documents.</summary>
        public int DDObjectTypes { get; set; }

        /// <summary>Number of Fields defined across all Data Dictionary documents.</summary>
        public int DDFields { get; set; }

        /// <summary>Number of Entities defined across all Data Dictionary documents.</summary>
        public int DDEntities { get; set; }

        /// <summary>Number of Resource definition documents found.</summary>
        public int Resources { get; set; }

        /// <summary>Number of documents of unrecognized types.</summary>
        public int Other { get; set; }

        /// <summary>Number of documents that failed to deserialize.</summary>
        public int Errors { get; set; }

        /// <summary>Total number of documents across all categories (excludes DD sub-counts).</summary>
        public int Total => Elements + DataDictionary + Resources + Other + Errors;

        /// <summary>Returns a comma-separated summary string, e.g. "1 Element, 1 Data Dictionary (2 Types, 3 Objects, 5 Fields, 5 Entities), 2 Resources".</summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Elements > 0) parts.Add($"{Elements} Element{(Elements != 1 ? "s" : "")}");
            if (DataDictionary > 0)
            {
                var ddParts = new List<string>();
                if (DDEnumTypes > 0) ddParts.Add($"{DDEnumTypes} Type{(DDEnumTypes != 1 ? "s" : "")}");
                if (DDObjectTypes > 0) ddParts.Add($"{DDObjectTypes} Object{(DDObjectTypes != 1 ? "s" : "")}");
                if (DDFields > 0) ddParts.Add($"{DDFields} Field{(DDFields != 1 ? "s" : "")}");
                if (DDEntities > 0) ddParts.Add($"{DDEntities} Entit{(DDEntities != 1 ? "ies" : "y")}");
                var ddLabel = $"{DataDictionary} Data Dictionary";
                if (ddParts.Count > 0) ddLabel += $" ({string.Join(", ", ddParts)})";
                parts.Add(ddLabel);
            }
            if (Resources > 0) parts.Add($"{Resources} Resource{(Resources != 1 ? "s" : "")}");
            if (Other > 0) parts.Add($"{Other} Other");
            if (Errors > 0) parts.Add($"{Errors} Errors");
            return parts.Count > 0 ? string.Join(", ", parts) : "No documents found";
        }
    }
}
