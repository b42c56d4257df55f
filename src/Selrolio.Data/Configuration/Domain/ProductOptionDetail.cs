/*
 * Groups the option values a product offers under one choice, with flags for multiple selection
 * and a mandatory answer; the constructor's empty list lets Product.UpdateProduct add combinations
 * straight away.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Selrolio.Data.Configuration.Domain
{
    public class ProductOptionDetail
    {
        [Key]
        public int Id { get; set; }
        public virtual Product Product { get; set; }
        public bool IsMultiple { get; set; }
        public bool IsMandatory { get; set; }
        public virtual ICollection<OptionCombination> OptionCombinations { get; set; }
        public ProductOptionDetail()
        {
            OptionCombinations = new List<OptionCombination>();
        }   
    }
}
