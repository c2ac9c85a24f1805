/*
 * Stores promotions in SQLite and rebuilds each one with its lists, the details of each list and
 * its triggers. Reads go through Query, which loads the promotion rows and then attaches child
 * rows read from whole tables. Inserts and deletes add to the base work through AddRelatedData and
 * RemoveRelatedData, which write or remove child rows by promotion. GetAllActive passes a
 * time-based filter to GetAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using GallaVel.Data.Sqlite;
using GallaVel.Extensions;

namespace GallaVel.Data
{
    public class PromotionRepository : CachedSqliteRepository<Promotion>, IPromotionRepository
    {
        public PromotionRepository(IDatabaseService databaseService)
            : base(databaseService)
        {
        }

        protected override IEnumerable<Promotion> Query(Expression<Func<Promotion, bool>> predicate = null)
        {
            return GetpromotionIncluded(predicate);
        }

        private IEnumerable<Promotion> GetpromotionIncluded(Expression<Func<Promotion, bool>> predicate = null)
        {
            // The lock keeps the four table reads and the linking in memory together against other
            // code that locks on _dbLock.
            lock (_dbLock)
            {

                var promotions = predicate == null
                        ? _connection.Table<Promotion>().ToList()
                        : _connection.Table<Promotion>().Where(predicate).ToList();

                // Child tables are read in full once, not once per promotion, and matched in
                // memory; the predicate narrows only the promotions.
                var lists = _connection.Table<PromotionList>().ToList();
                var details = _connection.Table<PromotionDetail>().ToList();
                var triggers = _connection.Table<PromotionTrigger>().ToList();

                foreach (var promotion in promotions)
                {
                    // currentLists is a lazy filter over the loaded lists, so both loops see the
                    // same list objects and the details attached here stay on the lists added
                    // below.
                    var currentLists = lists.Where(s => s.PromotionId == promotion.PromotionId);
                    foreach (var list in currentLists)
                    {
                        var currentDertais = details.Where(s => s.ListId == list.ListId);
                        list.PromotionDetails.AddRange(currentDertais);
                    }
                    promotion.PromotionsLists.AddRange(currentLists);
                    promotion.PromotionTriggers.AddRange(triggers.Where(s => s.PromotionId == promotion.PromotionId));
                }

                return promotions;
            }
        }

        public IReadOnlyList<Promotion> GetAllActive()
        {
            // A promotion is active when it has started, its End is unset or not before today's
            // midnight, its weekday is unset or today, and the current time lies within StartTime
            // and EndTime where set. Example: StartTime 09:00 and EndTime 17:00 match at 16:30 but
            // not at 17:30.
            return GetAll(p =>
                p.Start <= DateTime.Now && (p.End == null || p.End >= DateTime.Today)
                &&
                (p.DayOfWeek == null || (int?)p.DayOfWeek == (int?)DateTime.Today.DayOfWeek)
                &&
                (p.StartTime == null || p.StartTime <= DateTime.Now.TimeOfDay)
                && (p.EndTime == null || p.EndTime >= DateTime.Now.TimeOfDay)
            );

        }

        protected override void AddRelatedData(IReadOnlyList<Promotion> promotions)
        {
            base.AddRelatedData(promotions);
            foreach (var p in promotions)
            {
                if (p.PromotionsLists != null)
                {
                    p.PromotionsLists.ForEach(l =>
                    {
                        // Each list row is inserted before the details that belong to it.
                        _connection.Insert(l);
                        if (l.PromotionDetails != null)
                        {
                            _connection.InsertAll(l.PromotionDetails, true);
                        }
                    });
                }
                if (p.PromotionTriggers != null)
                {
                    _connection.InsertAll(p.PromotionTriggers, true);
                }
            }
        }

        protected override void RemoveRelatedData(IReadOnlyList<Promotion> promotions)
        {
            base.RemoveRelatedData(promotions);
            foreach (var promotion in promotions)
            {
                var lists = _connection.Table<PromotionList>().Where(s => s.PromotionId == promotion.PromotionId);
                // listIds is built first so the detail query can filter on it; with no lists it
                // matches no details. Details are removed before their lists, then the triggers.
                var listIds = lists.Select(l => l.ListId).ToList();
                var details = _connection.Table<PromotionDetail>().Where(s => listIds.Contains(s.ListId));
                _connection.RemoveRange(details);
                _connection.RemoveRange(lists);

                var triggers = _connection.Table<PromotionTrigger>().Where(s => s.PromotionId == promotion.PromotionId);
                _connection.RemoveRange(triggers);
            }
        }
    }
}
