/*
 * Holds four lookup specifications over DataQueue rows, each turning one piece of caller state
 * into a predicate. The user-groups filter keeps queues that have no access group or whose group
 * id is in the caller's list. The admin filter yields the same true or false for every row. The
 * search term and id filters each let every row through when their value is null.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications
{
    public class DataQueueLookupUserGroupsSpecifications : FilterSpecification<DataQueue>
    {
        private readonly System.Collections.Generic.List<long> _groupIds;

        public DataQueueLookupUserGroupsSpecifications(System.Collections.Generic.List<long> userGroups)
        {
            _groupIds = userGroups;
        }

        public override Expression<Func<DataQueue, bool>> ToExpression()
        {
            // A queue with no AccessGroupId passes for everyone; otherwise its id must be in the
            // list, e.g. groups [1, 4] keep queues in group 4 and drop queues in group 2.
            return item => !item.AccessGroupId.HasValue || _groupIds.Contains(item.AccessGroupId.Value);
        }
    }

    public class DataQueueLookupAdminSpecifications : FilterSpecification<DataQueue>
    {
        private readonly bool _isUserAdmin;

        public DataQueueLookupAdminSpecifications(bool isUserAdmin)
        {
            _isUserAdmin = isUserAdmin;
        }

        public override Expression<Func<DataQueue, bool>> ToExpression()
        {
            // The row is never inspected: true keeps all rows and false removes them all.
            return item => _isUserAdmin;
        }
    }

    public class DataQueueLookupSearchTermSpecification : FilterSpecification<DataQueue>
    {
        private readonly string _searchTerm;

        public DataQueueLookupSearchTermSpecification(string searchTerm)
        {
            _searchTerm = searchTerm;
        }

        public override Expression<Func<DataQueue, bool>> ToExpression()
        {
            // A null term still builds the pattern "%%", but the null test inside the lambda
            // short-circuits before Like is reached.
            var searchPattern = "%" + _searchTerm + "%";

            return item =>
                _searchTerm == null ||
                Microsoft.EntityFrameworkCore.DbFunctionsExtensions.Like(Microsoft.EntityFrameworkCore.EF.Functions, item.Name, searchPattern);
        }
    }

    public class DataQueueLookupIdSpecification : FilterSpecification<DataQueue>
    {
        private readonly int? _queueId;

        public DataQueueLookupIdSpecification(int? queueId)
        {
            _queueId = queueId;
        }

        public override Expression<Func<DataQueue, bool>> ToExpression()
        {
            // A null id keeps every queue; otherwise Id is compared with the nullable value, e.g.
            // 5 keeps only queue 5.
            return item =>
                _queueId == null ||
                item.Id == _queueId;
        }
    }
}
