/*
 * Describes a navigation target: a name, string parameters and an untyped Bag object, with
 * FullPath rendering the name and parameters as a query-style string.
 */
using System.Collections.Generic;
using System.Linq;

namespace Selrolio.Data.Navigation.Models
{
    public class Route
    {
        public string FullPath
        {
            get
            {
                // Example: Name "product" with {id: 5} builds "product?id=5&", and the trailing
                // character is cut to give "product?id=5". With no parameters, "product?" becomes
                // "product".
                var path = $"{Name}?";
                var res = Parameters
                    .Aggregate(path, (current, parameter) =>
                        current + $"{parameter.Key}={parameter.Value}&");

                return res.Remove(res.Length - 1);
            }
        }
        public string Name { get; set; }
        public Dictionary<string, string> Parameters { get; }
        public object Bag { get; set; }

        public Route(string path)
        {
            Name = path;
            this.Parameters = new Dictionary<string, string>();
        }

        public Route(string path, int id) : this(path)
        {
            Parameters = new Dictionary<string, string>()
            {
                {"id", id.ToString()}
            };
        }

        /// <summary>
        /// The caller's dictionary is stored as is, so later changes to it show up in the route.
        /// </summary>
        public Route(string path, Dictionary<string, string> parameters) : this(path)
        {
            Parameters = parameters;
        }

        public string GetParameterValue(string key)
        {
            if (Parameters.ContainsKey(key) == false)
                return null;

            return Parameters[key];
        }
    }
}
