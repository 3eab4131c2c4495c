/*
 * Holds descriptive header data for a config: solution, author, creation time, name, description
 * and tags, with Tags starting as an empty list.
 */
using System;
using System.Collections.Generic;

namespace QUAVAZO.Common
{
    public class Metadata
    {
        public Metadata()
        {
            Tags = [];
        }

        public string? Solution{ get; set; }

        public string? CreatedBy { get; set; }

        public DateTime? CreatedOn { get; set; }

        public string? Name { get; set; }

        public string? Description { get; set; }

        public List<string> Tags { get; set; }
    }
}
