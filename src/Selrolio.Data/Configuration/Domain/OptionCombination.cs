/*
 * Links one option value to one product option detail, keeping both foreign key ids alongside the
 * navigation properties.
 */
using System.ComponentModel.DataAnnotations;

namespace Selrolio.Data.Configuration.Domain
{
    public class OptionCombination
    {
        [Key]
        public int Id { get; set; }
        public int OptionValueId { get; set; }
        public int ProductOptionDetailId { get; set; }
        public virtual OptionValue OptionValue { get; set; }
        public virtual ProductOptionDetail ProductOptionDetail { get; set; }
    }
}
