/*
 * Entity pairing a name with an Id that the database does not generate, so callers must assign it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Selrolio.Data.Configuration.Domain
{
    [System.Serializable]
    public class Games
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
