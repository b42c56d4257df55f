/*
 * Entity for one step of a menu combination: a category to pick from, products excluded from it,
 * how many to choose and its position, with a database-generated Id.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Selrolio.Data.Configuration.Domain
{
    [System.Serializable]
    public class CombinationDetails
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public virtual Category Category { get; set; }       

        public virtual ICollection<Product> Exceptions { get; set; }

        public int Quantity { get; set; }

        public int Order { get; set;  }

        public virtual ICollection<MenuCombination> MenuCombinations { get; set; }
    }
}
