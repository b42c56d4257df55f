using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Selrolio.Data.Configuration.Context;
using Selrolio.Data.Configuration.Services;
using Bellabex.Modules.GenericAdmin.UpdateModel.Taxonomy;
using RestSharp.Deserializers;

namespace Selrolio.Data.Configuration.Domain
{
    [System.Serializable]
    public class Category
    {
        /// <summary>
        /// Ids come from the remote catalogue, not from the database.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }

        [DeserializeAs(Name = "names")] public virtual ICollection<LocalizedText> Names { get; set; }
        public Category Parent { get; set; }
        public int Depth { get; set; }

        [Column(TypeName = "ntext")]
        [MaxLength]
        public string Icon { get; set; }

        public int Order { get; set; }

        [NotMapped]
        public bool Delete { get; set; }

        public virtual ICollection<Product> Products { get; set; }

        /// <summary>
        /// Rebuilds this category from a remote term. The old Names are replaced, not removed, so
        /// ClearCategory must run first to delete them from the store. The parent must already be
        /// in the context, saved or not, or Find gives null.
        /// </summary>
        public void UpdateCategory(SelrolioContext dbContext, TermReponse termResponse)
        {
            Names = new List<LocalizedText>();
            if (termResponse.Parent == null)
            {
                Depth = 1;
            }
            else
            {
                // A child's depth comes from its parent in the store, so parents have to be
                // processed before their children.
                Depth = CategoryService.GetDepth(dbContext, termResponse.Parent.Value);
                Parent = dbContext.Categories.Find(termResponse.Parent.Value);
            }

            Id = termResponse.Id;
            Order = termResponse.Order;
            foreach (var n in termResponse.Titles)
            {
                Names.Add(new LocalizedText(n));
            }
            Icon = termResponse.Picto;
        }

        public void ClearCategory(SelrolioContext dbContext)
        {
            dbContext.LocalizedTexts.RemoveRange(Names);
        }
    }
}
