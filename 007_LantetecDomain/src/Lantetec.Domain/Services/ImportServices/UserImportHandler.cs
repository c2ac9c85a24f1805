/*
 * Imports users keyed by Id. GetItems reads each exported user record twice from the same JSON:
 * once as the export-side model to reach roles and their access codes, and once as the app user.
 * It then flattens the codes into a comma-separated string on the user. Deletes look users up by
 * id and remove them; this class does not override insert or update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Base;
using Alvono.Base.Base.Enums;
using Alvono.Base.Enum;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using Serilog;
using Lantetec.Domain.Data;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public class UserImportHandler : BaseImportHandler<User>, IUserImportHandler
    {
        public UserImportHandler(
            IGlobalState globalState, 
            ILogService logService, 
            IUserRepository repository, // the repository that logs in by PIN, so its cache sees the imported users
            IRepository<FailedImportRecord> failedImportRepository)
            : base(globalState, logService, repository, failedImportRepository)
        {
        }

        protected override FenritixExportRecordType GetFenritixExportRecordType()
        {
            return FenritixExportRecordType.User;
        }

        protected override bool Exist(User item)
        {
            return _repository.Any(s => s.Id == item.Id);
        }

        protected override List<User> GetItems(List<IImportResultItem> fenritixExports, long lastImportedId)
        {
            var items = new List<User>();
            
            foreach (var fenritixExport in fenritixExports.FilterByType(GetFenritixExportRecordType()))
            {
                try
                {
                    // A record that fails to parse is logged as a failed import and skipped, and
                    // the remaining records in the batch still load.
                    var itemFromBos = JsonConvert.DeserializeObject<QuabeZo.Shared.Models.User>(fenritixExport.BosRecordData);
                    var user = JsonConvert.DeserializeObject<User>(fenritixExport.BosRecordData);

                    var posAccessCodes = new List<PosAccessCodeEnum>();
                    // When the export has no roles list at all, PosAccessCodes keeps its
                    // deserialized value; only a present list causes it to be rebuilt.
                    if (itemFromBos.UserRoles != null)
                    {
                        foreach (var userRole in itemFromBos.UserRoles)
                        {
                            // Null roles, roles without a Role, and roles without codes contribute
                            // nothing.
                            if (userRole?.Role?.RolePosAccessCodes != null)
                            {
                                foreach (var rolePosAccessCode in userRole.Role.RolePosAccessCodes)
                                {
                                    // Each id is cast to PosAccessCodeEnum here and back to int
                                    // below, so the stored string holds the raw numbers.
                                    posAccessCodes.Add((PosAccessCodeEnum)rolePosAccessCode.PosAccessCodeId);
                                }
                            }
                        }

                        if (posAccessCodes.Any())
                        {
                            // Codes shared by several roles are written once in first-seen order;
                            // for example, roles giving 3, 5 and 5 produce "3,5".
                            user.PosAccessCodes =
                                string.Join(",", posAccessCodes.Select(x => (int) x).Distinct());
                        }
                        else
                        {
                            // A roles list that yields no codes clears any codes the app model
                            // carried.
                            user.PosAccessCodes = null;
                        }
                    }

                    items.Add(user);
                }
                catch (Exception e)
                {
                    LogFailedImportRecord(fenritixExport.BosRecordData, fenritixExport.BosRecordKey, e, lastImportedId);
                }
            }

            return items;
        }


        protected override int BulkDelete(List<long> userIds)
        {
            var count = 0;
            
            foreach (var userId in userIds)
            {
                // Each id is looked up and deleted one at a time, and the returned count is the
                // number of ids processed.
                var user = _repository.Find(userId);
                _repository.Delete(user);
                count++;
            }
            
            return count;
        }

        protected override int SingleDelete(long userId)
        {
            var user = _repository.Find(userId);
            _repository.Delete(user);
            // Reports one deletion for the given id, whatever Find returned.
            return 1;
        }
    }
}
