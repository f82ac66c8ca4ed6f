/*
 * Reads and writes company bank-detail (RIB) rows and per-company report settings in PostgreSQL
 * through the repository's shared query helpers. Searches run one parameterized statement in which
 * a null filter switches its condition off, and single-row reads return the first match or null.
 * Report edits count the rows with the same company and report type, then insert or update. Report
 * deletion tries a hard DELETE first and, if that throws, marks the row inactive instead,
 * reporting which outcome happened.
 */
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Model.DTO;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using Dapper;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Fenvanex.Framework.Net.Data.PostgreSQL
{
    public partial class DbAppRepositoryPostgres<TSettings, TAuthenticatedUser> : DbAppRepositoryBase<TSettings, TAuthenticatedUser> where TSettings : Fenvanex.Framework.Net.Core.Model.Service.DataSettingsBase where TAuthenticatedUser : Fenvanex.Framework.Net.Core.Model.Base.AuthenticatedUserBase
    {
        #region Company RIB

        public override async Task<CompanyRIBSearchResponse?> CompanyRIBs_Search(CompanyRIBSearchRequest request, System.Data.Common.DbTransaction? transaction = null)
        {
            string selectSql = @"
SELECT CR.id, CR.app_company_id, 
       CR.name, CR.banque, CR.code, CR.guichet, CR.compte, CR.cle,
       CR.is_default, CR.is_active,
       CR.iban, CR.bic_swift
  FROM app_company_rib CR
  WHERE (@IsActive IS NULL OR CR.is_active=@IsActive)
    AND (@CompanyId IS NULL OR CR.app_company_id=@CompanyId)
";
            CompanyRIBSearchResponse response = new();

            // Dapper binds the anonymous object's property names, IsActive and CompanyId, to the
            // @IsActive and @CompanyId placeholders, so renaming either side breaks the match.
            var items = await QueryAsync<AppCompanyRIBToList>(selectSql, new
            {
                request.IsActive,
                request.CompanyId,
            }, transaction, "CompanyRIBs_Search");

            // The request is handed over together with the rows, so the response is filled from
            // both rather than from the rows alone.
            response.FillFromQuery(request, items);
            return response;
        }


        /// <summary>
        /// Returns null when no row has this id, because the query yields the default value on an
        /// empty result.
        /// </summary>
        public override async Task<AppCompanyRIBToEdit?> CompanyRIB_GetForEdit(int companyRIBId, System.Data.Common.DbTransaction transaction = null)
        {
            string selectSql = @"
SELECT CR.id, CR.app_company_id, 
       CR.name, CR.banque, CR.code, CR.guichet, CR.compte, CR.cle,
       CR.is_default, CR.is_active,
       CR.iban, CR.bic_swift
  FROM app_company_rib CR
  WHERE CR.id=@CompanyRIBId
";
            return await QueryFirstOrDefaultAsync<AppCompanyRIBToEdit>(selectSql, new { CompanyRIBId = companyRIBId }, transaction, "CompanyRIB_GetForEdit");
        }



        #endregion

        #region Company Report

        /// <summary>
        /// Unlike the RIB search, this returns a bare list. Its SELECT leaves out report_data, so
        /// listed items carry no report payload; a null CompanyId lists the reports of all
        /// companies.
        /// </summary>
        public override async Task<List<AppCompanyReportToList>?> CompanyReports_Search(CompanyReportSearchRequest request, System.Data.Common.DbTransaction? transaction = null)
        {
            string selectSql = @"
SELECT CR.app_company_id, CR.report_type, CR.is_active, CR.email_subject, CR.email_body
  FROM app_company_report CR
  WHERE (@CompanyId IS NULL OR CR.app_company_id=@CompanyId)";

            var items = await QueryAsync<AppCompanyReportToList>(selectSql, new
            {
                request.CompanyId,
            }, transaction, "CompanyReports_Search");

            // A null query result stays null here instead of becoming an empty list.
            return items?.ToList();
        }


        /// <summary>
        /// A report is identified by the pair of company id and report type. Unlike the list query,
        /// this read also loads report_data.
        /// </summary>
        public override async Task<AppCompanyReportToEdit?> CompanyReport_GetForEdit(int companyId, short reportType, System.Data.Common.DbTransaction transaction = null)
        {
            string selectSql = @"
SELECT CR.app_company_id, CR.report_type, CR.report_data, CR.is_active, CR.email_subject, CR.email_body
  FROM app_company_report CR
  WHERE CR.app_company_id=@CompanyId
    AND CR.report_type=@ReportType
";
            return await QueryFirstOrDefaultAsync<AppCompanyReportToEdit>(selectSql, new { CompanyId = companyId, ReportType = reportType }, transaction, "CompanyReport_GetForEdit");
        }


        public override async Task CompanyReport_Edit(AppCompanyReportToEdit companyReport, System.Data.Common.DbTransaction? transaction = null)
        {
            // Encryption runs before any value is bound, so the stored columns hold whatever
            // ProcessEncrypt leaves on the object.
            ProcessEncrypt(companyReport);

            string selectSql = @"
SELECT COUNT(*) 
  FROM app_company_report 
  WHERE app_company_id=@CompanyId
    AND report_type=@ReportType;
";
            // The count chooses the branch: 0 leads to an INSERT, and any other count, 1 or more,
            // leads to an UPDATE of every row with that key.
            int n = await ExecuteScalarAsync<int>(selectSql, new
            {
                CompanyId = companyReport.AppCompanyId,
                ReportType = companyReport.ReportType
            }, null, "CompanyReport_Edit");

            if (n == 0)
            {
                string insertSql = @"
INSERT INTO app_company_report(app_company_id, report_type, report_data, is_active, email_subject, email_body)
  VALUES (@CompanyId, @ReportType, @ReportData, @IsActive, @EmailSubject, @EmailBody);
";
                // The INSERT has no RETURNING clause, so the scalar result is discarded and only
                // completion matters.
                await ExecuteScalarAsync<int?>(insertSql, new
                {
                    CompanyId = companyReport?.AppCompanyId,
                    ReportType = companyReport?.ReportType,
                    ReportData = companyReport?.ReportData,
                    IsActive = companyReport?.IsActive,
                    EmailSubject = companyReport?.EmailSubject,
                    EmailBody = companyReport?.EmailBody
                }, null, "CompanyReport_Edit");
            }
            else
            {
                // Only the payload, active flag and e-mail fields change; the key columns in the
                // WHERE clause are never rewritten.
                string updateSql = @"
UPDATE app_company_report
  SET report_data=@ReportData,
      is_active=@IsActive,
      email_subject = @EmailSubject, 
      email_body = @EmailBody
  WHERE app_company_id=@CompanyId
    AND report_type=@ReportType;
";
                await ExecuteAsync(updateSql, new
                {
                    CompanyId = companyReport?.AppCompanyId,
                    ReportType = companyReport?.ReportType,
                    ReportData = companyReport?.ReportData,
                    IsActive = companyReport?.IsActive,
                    EmailSubject = companyReport?.EmailSubject,
                    EmailBody = companyReport?.EmailBody
                }, null, "CompanyReport_Edit");
            }
        }   

        public override async Task<DeleteResult> CompanyReport_Delete(int companyId, short reportType, System.Data.Common.DbTransaction? transaction = null)
        {
            // Failed stays the result only when both the DELETE and the deactivating UPDATE throw.
            DeleteResult rc = DeleteResult.Failed;

            string selectSql = @"
SELECT COUNT(*) 
  FROM app_company_report 
  WHERE app_company_id=@CompanyId
    AND report_type=@ReportType;
";
            int n = await ExecuteScalarAsync<int>(selectSql, new
            {
                CompanyId = companyId,
                ReportType = reportType
            }, null, "CompanyReport_Delete");
            // Nothing is attempted when no row has this key, so a missing report never reaches the
            // deactivate fallback.
            if (n == 0)
                return DeleteResult.NotFound;

            // Any exception from the DELETE is taken as "cannot be deleted", and the row is marked
            // inactive instead. Callers can tell the two outcomes apart through Deleted and
            // Deactivated.
            try
            {
                string deleteSql = @"
DELETE FROM app_company_report 
  WHERE app_company_id=@CompanyId
    AND report_type=@ReportType;
";
                await ExecuteAsync(deleteSql, new
                {
                    CompanyId = companyId,
                    ReportType = reportType
                }, null, "CompanyReport_Delete");

                // Deleted is set only after the DELETE statement completes without throwing.
                rc = DeleteResult.Deleted;
            }
            catch
            {
                try
                {
                    // The fallback keeps the row but sets is_active to false, so it drops out of
                    // searches that filter on IsActive true.
                    string updateSql = @"
UPDATE app_company_report 
  SET is_active=false 
  WHERE app_company_id=@CompanyId
    AND report_type=@ReportType;
";
                    await ExecuteAsync(updateSql, new
                    {
                        CompanyId = companyId,
                        ReportType = reportType
                    }, null, "CompanyReport_Delete");

                    // Deactivated is set only after the UPDATE completes; if it throws, the inner
                    // catch swallows the exception and the method returns Failed instead of
                    // raising it.
                    rc = DeleteResult.Deactivated;
                }
                catch
                {
                }
            }

            return rc;
        }


        #endregion
    }
}
