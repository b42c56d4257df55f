/*
 * Maps a catalogue item response onto a product, its localized texts, its picture file on disk and
 * its option details. UpdateProduct rebuilds the names, descriptions and option details and reads
 * the price and spotlight attributes. It moves a newly uploaded image from its temporary location
 * into the data folder, and resolves each option value id through a repository against the given
 * context. ClearProduct undoes the database side and RemoveMedia the file side.
 */
using Bellabex.Modules.GenericAdmin.UpdateModel;
using Bellabex.Modules.GenericAdmin.UpdateModel.Dataset;
using Bellabex.Modules.GenericAdmin.UpdateModel.Items;
using System.Collections.Generic;
using System.Linq;
using Bellabex.Modules.GenericAdmin.Tools;
using Selrolio.Data.Utils;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Selrolio.Common.Helpers;
using System.IO;
using Selrolio.Data.Configuration.Repositories;
using Selrolio.Data.Configuration.Context;

namespace Selrolio.Data.Configuration.Domain
{
    [Serializable]
    public class Product
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public virtual ICollection<LocalizedText> Names { get; set; }
        public double Price { get; set; }
        public string ImagePath { get; set; }
        public bool IsHighlighted { get; set; }
        public virtual ICollection<LocalizedText> Descriptions { get; set; }
        public virtual ICollection<LocalizedText> Allergens { get; set; }
        public virtual Category Category { get; set; }
        public virtual ICollection<ProductOptionDetail> ProductOptionDetails { get; set; }
        public virtual ICollection<MenuCombination> Menus { get; set; }
        /// <summary>
        /// Allergens and Category are not touched here. Price and IsHighlighted keep their old
        /// values when their attribute is missing.
        /// </summary>
        public void UpdateProduct(SelrolioContext selrolioContext,ItemsResponse itemResponse,List<MediaObjectResponse> medias)
        {
            Names = new List<LocalizedText>();
            Descriptions = new List<LocalizedText>();
            ProductOptionDetails = new List<ProductOptionDetail>();
            
            
            Id = itemResponse.Id;
            foreach (LocalizedTextResponse t in itemResponse.Titles)
            {
                Names.Add(new LocalizedText(t));
            }
            foreach(AttributeResponse a in itemResponse.Attributes)
            {
                if (GenericUpdateUtils.IsSameAttributeField(a, ApiFields.ITEM_TYPE_DESCRIPTION))
                {
                    foreach (ValueResponse d in a.Values)
                    {
                        Descriptions.Add(new LocalizedText(d));
                    }
                }else if (GenericUpdateUtils.IsSameAttributeField(a, ApiFields.ITEM_TYPE_PRICE))
                {
                    var value = a.Values.FirstOrDefault();
                    if(value != null){
                        // The fixed en-US culture reads "9.90" as 9.9 on any server culture.
                        Price = double.Parse(value.Value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    }
                }else if (GenericUpdateUtils.IsSameAttributeField(a, ApiFields.ITEM_TYPE_SPOTLIGHT))
                {
                    var value = a.Values.FirstOrDefault();
                    if (value != null)
                    {
                        if (value.Value != null) {
                            // "1" gives true and "0" gives false; text that is not a whole number
                            // throws.
                            IsHighlighted = (short.Parse(value.Value)) == 1;
                        }
                        else
                        {
                            IsHighlighted = false;
                        }
                    }
                }
            }
            // A non-empty list handles only the first updated media whose details are found. An
            // empty list drops the picture and deletes its file.
            if (itemResponse.Medias.Any())
            {
                foreach (MediaResponse m in itemResponse.Medias)
                {
                    if (GenericUpdateUtils.IsMediaUpdated(medias, m.Media.Id))
                    {
                        // The old file is deleted only once a new one takes its place, so without
                        // the new file the product keeps its picture.
                        var mediaObjectResponse = GenericUpdateUtils.FindImageDetailsById(medias, m.Media.Id);
                        if (mediaObjectResponse != null)
                        {
                            var newFileName = Path.GetFileName(mediaObjectResponse.Url);
                            var path = Tools.ToDataPath(newFileName);
                            var tempPath = Tools.ToDataPath(Tools.GetTemPath(newFileName));
                            // A target file that already exists, other than the product's own
                            // picture, is the same media, moved there for another item: the
                            // product takes it.
                            if (File.Exists(path) && ImagePath != path)
                            {
                                RemoveMedia();
                                ImagePath = path;
                                break;
                            }
                            if (!File.Exists(tempPath))
                            {
                                // No file is waiting at tempPath, so the current picture stays and
                                // no further media is checked.
                                break;
                            }
                            // File.Move throws when the destination exists, so the old file is
                            // deleted first. This matters when ImagePath already equals path.
                            RemoveMedia();
                            File.Move(tempPath, path);
                            ImagePath = path;
                            break;
                        }
                    }
                }
            }
            else
            {
                // RemoveMedia runs before ImagePath is cleared, since it deletes whatever file the
                // old path names.
                RemoveMedia();
                ImagePath = null;
            }
            OptionValueRepository optionRepo = new OptionValueRepository();
            foreach (OptionItemReponse o in itemResponse.Options)
            {
                ProductOptionDetail pod = new ProductOptionDetail { IsMandatory = o.IsMandatory, IsMultiple = o.IsMultiple, Product = this };
                ProductOptionDetails.Add(pod);

                foreach(int value in o.Values)
                {
                    OptionValue optionValue = optionRepo.GetOptionValueWithId(selrolioContext, value);
                    // The new detail has no database id yet, so ProductOptionDetailId is 0 here
                    // and the navigation properties carry the link. The lookup must return a
                    // value, because its Id is read directly.
                    pod.OptionCombinations.Add(new OptionCombination { ProductOptionDetail = pod, OptionValue = optionValue, OptionValueId = optionValue.Id, ProductOptionDetailId= pod.Id });
                }
            }
        }
        /// <summary>
        /// Runs the same mapping as UpdateProduct and returns the same instance, so a new product
        /// can be filled and added in one expression.
        /// </summary>
        public Product AddProduct(SelrolioContext selrolioContext, ItemsResponse itemResponse, List<MediaObjectResponse> medias)
        {
            this.UpdateProduct(selrolioContext,itemResponse,medias);
            return this;
        }
        /// <summary>
        /// Removes texts and option details (their combinations go with them) through the context.
        /// </summary>
        public void ClearProduct(SelrolioContext selrolioContext)
        {
            selrolioContext.LocalizedTexts.RemoveRange(Names);
            selrolioContext.LocalizedTexts.RemoveRange(Descriptions);
            selrolioContext.ProductOptionDetails.RemoveRange(ProductOptionDetails);
            // Emptying the in-memory collection as well keeps the product from still listing the
            // removed details.
            ProductOptionDetails.Clear();
        }
        public void RemoveMedia()
        {
            // File.Exists returns false for a null or empty path, so a product with no picture is
            // skipped.
            if (File.Exists(ImagePath))
            {
                File.Delete(ImagePath);
            }
        }
    }
}
