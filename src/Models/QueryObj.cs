/*
 * Plain holder of five values. pageNumber and limit default to 0 and the strings to null until
 * set.
 */
namespace ZenroRix.Models
{
    public	class QueryObj
	{
        public string qry { get; set; }
        public string font { get; set; }
        public string name { get; set; }
        public int pageNumber { get; set; }
        public int limit { get; set; }
        
    }
}
