/*
 * Plain class carrying only an integer Id, without change notification.
 */
namespace Selrolio.Data.Configuration.Models
{
    public class GamesModel
    {
        public int Id { get; set; }
    }
}
