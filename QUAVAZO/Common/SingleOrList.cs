/*
 * Wraps a string list that JSON may give as one string or an array; SingleOrListJsonConverter
 * reads either form.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using QUAVAZO.Converters;
    
namespace QUAVAZO.Common
{
    public class SingleOrList
    {
        public List<string> Values { get; set; }

        public SingleOrList() => Values = new List<string>();

        public SingleOrList(string singleValue) => Values = new List<string> { singleValue };
    }
}
