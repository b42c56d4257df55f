/*
 * Entity for a menu built from a remote term: its names, order, highlight flag and combinations.
 * AddMenu creates empty collections, fills them through UpdateMenu and then adds the menu to the
 * context, while ClearMenu deletes the texts and combinations it owns from the context.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Selrolio.Data.Configuration.Context;
using Bellabex.Modules.GenericAdmin.UpdateModel.Taxonomy;

namespace Selrolio.Data.Configuration.Domain
{
    [System.Serializable]
    public class Menu
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int Order { get; set; }
        public bool IsHighlighted { get; set; }
        public virtual ICollection<LocalizedText> Names { get; set; }
        public virtual ICollection<MenuCombination> Combinations { get; set; }

        /// <summary>
        /// Deletes this menu's texts, then clears each combination before removing the
        /// combinations themselves.
        /// </summary>
        public void ClearMenu(SelrolioContext selrolioContext)
        {
            selrolioContext.LocalizedTexts.RemoveRange(Names);
            foreach (var c in Combinations)
            {
                c.ClearCombinationMenu(selrolioContext);
            }

            selrolioContext.MenuCombinations.RemoveRange(Combinations);
        }

        /// <summary>
        /// Use only for a menu not yet in the context; UpdateMenu appends to Names and
        /// Combinations, so they must exist before it runs.
        /// </summary>
        public void AddMenu(SelrolioContext selrolioContext, TermReponse termResponse)
        {
            Names = new List<LocalizedText>();
            Combinations = new List<MenuCombination>();

            UpdateMenu(selrolioContext, termResponse);
            selrolioContext.Menus.Add(this);
        }

        public void UpdateMenu(SelrolioContext selrolioContext, TermReponse termResponse)
        {
            Id = termResponse.Id;
            Order = termResponse.Order;

            foreach (var n in termResponse.Titles)
            {
                Names.Add(new LocalizedText(n));
            }

            // Each call appends one new combination, which receives this menu's own Names
            // collection; IsHighlighted is not set here.
            var combination = new MenuCombination();
            combination.UpdateCombinationMenu(selrolioContext, termResponse, Names);
            Combinations.Add(combination);
        }
    }
}
