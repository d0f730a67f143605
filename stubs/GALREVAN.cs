// Stand-ins for the maker's GALREVAN packages: called members only.
namespace GALREVAN.Framework.Common
{
    public class PaginationRequest
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; } = 10;
    }

    public class Pagination<T>
    {
        public System.Collections.Generic.IEnumerable<T> Items { get; set; }
    }
}

namespace GALREVAN.Framework.Common.Configs
{
    public class DBSettings
    {
        public string ConnectionString { get; set; }
    }
}

namespace GALREVAN.Languages.Entities
{
    public class LanguageValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public System.Guid UpdatedBy { get; set; }
    }
}
