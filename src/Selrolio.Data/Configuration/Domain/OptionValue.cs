/*
 * Holds one selectable value of an option: localized names, an icon string stored as unbounded
 * ntext, the owning option id and its links to product option details. Update copies the names,
 * id, option id and picto from a response and leaves IsSelected untouched. Clear removes the names
 * through the context.
 */
using System.Collections.Generic;
using Selrolio.Data.Configuration.Context;
using Bellabex.Modules.GenericAdmin.UpdateModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace Selrolio.Data.Configuration.Domain
{
    [Serializable]
    public class OptionValue
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public ICollection<LocalizedText> Names { get; set; }
        [Column(TypeName = "ntext")]
        [MaxLength]
        public string Icon { get; set; }
        public int OptionId { get; set; }
        public virtual Option Option { get; set; }
        public bool IsSelected { get; set; }
        public virtual ICollection<OptionCombination> OptionCombinations { get; set; }
        public OptionValue() {}
        public OptionValue(OptionValueResponse optionValue){
            this.Update(optionValue);
        }
        /// <summary>
        /// Names is passed without a null check, so it must already be set, as Update does.
        /// </summary>
        public void Clear(SelrolioContext dbContext)
        {
            dbContext.LocalizedTexts.RemoveRange(Names);
        }
        public void Update(OptionValueResponse optionValue)
        {
            Names = new List<LocalizedText>();
            foreach (LocalizedTextResponse t in optionValue.Titles)
            {
                Names.Add(new LocalizedText(t));
            }
            Id = optionValue.Id;
            OptionId = optionValue.OptionId;
            Icon = optionValue.Picto;
        } 
    }
}
