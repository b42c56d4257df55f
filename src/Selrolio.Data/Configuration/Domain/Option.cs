/*
 * Holds an option with localized names, localized prompt texts, a picto and its values, built from
 * an option response. UpdateOption overwrites the id, rebuilds both text lists from the titles and
 * questions, and resets the value list to empty, so values have to be attached separately.
 * ClearOption hands the owned texts and values to the context for removal.
 */
using Bellabex.Modules.GenericAdmin.UpdateModel;
using Bellabex.Modules.GenericAdmin.UpdateModel.Dataset;
using Selrolio.Data.Configuration.Context;
using System.Collections.Generic;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Selrolio.Data.Configuration.Domain
{
    [Serializable]
    public class Option
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public ICollection<LocalizedText> Names { get; set; }
        public ICollection<LocalizedText> TextsToShow { get; set; }
        public string Picto { get; set; }
        public ICollection<OptionValue> OptionValues { get; set; }
        /// <summary>
        /// Starting with empty lists lets callers add items without null checks.
        /// </summary>
        public Option() {
            Names = new List<LocalizedText>();
            TextsToShow = new List<LocalizedText>();
            OptionValues = new List<OptionValue>();
        }
        public Option(OptionResponse optionResponse)
        {
            this.UpdateOption(optionResponse);
        }
        public void UpdateOption(OptionResponse optionResponse)
        {
            Id = optionResponse.Id;
            Names = new List<LocalizedText>();
            foreach(LocalizedTextResponse t in optionResponse.Titles)
            {
                Names.Add(new LocalizedText(t));
            }
            TextsToShow = new List<LocalizedText>();
            foreach(LocalizedTextResponse t in optionResponse.Questions)
            {
                TextsToShow.Add(new LocalizedText(t));
            }
            Picto = optionResponse.Picto;
            // Emptied here because the response's values are not read by this method.
            OptionValues = new List<OptionValue>();
        }
        /// <summary>
        /// Only marks rows for removal; nothing is deleted until the context saves.
        /// </summary>
        public void ClearOption(SelrolioContext context)
        {
            if(Names != null)
            {
                context.LocalizedTexts.RemoveRange(Names);
            }
            if (TextsToShow != null)
            {
                context.LocalizedTexts.RemoveRange(TextsToShow);
            }
            if (OptionValues != null)
            {
                context.OptionValues.RemoveRange(OptionValues);
            }
        }
    }
}
