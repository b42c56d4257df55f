/*
 * Entity Framework context over a SQL Server Compact database file, exposing sets for catalog,
 * menus, settings, games and ads. The parameterless constructor builds its connection string from
 * configuration plus DatabaseName, while the other constructor hands its argument to the base
 * unchanged. BootUpCompactSQL creates the database when the file is absent and then queries it
 * once. OnModelCreating makes OptionCombination the link between ProductOptionDetail and
 * OptionValue.
 */
using Selrolio.Data.Configuration.Domain;
using Selrolio.Data.Utils;
using Bellabex.Modules.Ads.Model;
using System.Configuration;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlServerCe;
using System.Linq;

namespace Selrolio.Data.Configuration.Context
{
    public class SelrolioContext : DbContext
    {
        public DbSet<Category> Categories { get; set; }
        public DbSet<LocalizedText> LocalizedTexts { get; set; }
        public DbSet<Settings> Settings { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<Option> Options { get; set; }
        public DbSet<OptionValue> OptionValues { get; set; }
        public DbSet<OptionCombination> OptionCombinations { get; set; }
        public DbSet<ProductOptionDetail> ProductOptionDetails { get; set; }
        public DbSet<Menu> Menus { get; set; }
        public DbSet<MenuCombination> MenuCombinations { get; set; }
        public DbSet<CombinationDetails> CombinationDetails { get; set; }
        public DbSet<Games> Games { get; set; }

        public DbSet<Ad>Ads { get; set; }



        public SelrolioContext()
            : base(GetConnectionString())
        {
        }

        /// <summary>
        /// The argument goes to DbContext as a name or connection string as given, with no file
        /// name appended.
        /// </summary>
        public SelrolioContext(string path)
            : base(path)
        {
        }

        private static string GetConnectionString()
        {
            // The config file must define a connection string named SelrolioContext; without it this
            // line throws before the database is reached.
            SqlCeConnectionStringBuilder connectionBuilder = new SqlCeConnectionStringBuilder(ConfigurationManager.ConnectionStrings["SelrolioContext"].ConnectionString);
            // The file name is appended to the end of the configured string, so that string must
            // end with the database folder. For example, "Data Source=C:\Db" becomes "Data
            // Source=C:\Db\Selrolio.sdf".
            return string.Concat(connectionBuilder,"\\", DatabaseName);
        }

        public static void BootUpCompactSQL()
        {
            using (SelrolioContext context = DataBase.CurrentDataBase)
            {
                // With no database file, this builds one from the model; with one present, nothing
                // changes.
                context.Database.CreateIfNotExists();
                // Reading Settings opens a connection and runs a query, so a connection or model
                // error surfaces at this call.
                var settings = context.Settings.FirstOrDefault();
            }
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The pair of the two foreign keys is the primary key, so one value can be linked to
            // one detail only once.
            modelBuilder.Entity<OptionCombination>().HasKey(c => new { c.OptionValueId, c.ProductOptionDetailId });
            // WithRequired without a navigation back means each combination must point to an
            // existing detail through ProductOptionDetailId.
            modelBuilder.Entity<ProductOptionDetail>().HasMany(c => c.OptionCombinations).WithRequired().HasForeignKey(c => c.ProductOptionDetailId);
            modelBuilder.Entity<OptionValue>().HasMany(c => c.OptionCombinations).WithRequired().HasForeignKey(c => c.OptionValueId);
        }


        /// <summary>
        /// This is a mutable static field read on each parameterless construction, so a change
        /// affects only contexts created afterward.
        /// </summary>
        public static string DatabaseName = "Selrolio.sdf";
    }
}
