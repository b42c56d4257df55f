using System.ComponentModel.DataAnnotations;

namespace Selrolio.Data.Configuration.Domain
{
    /// <summary>
    /// Stores a game name under its key.
    /// </summary>
    [System.Serializable]
    public class Games
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
