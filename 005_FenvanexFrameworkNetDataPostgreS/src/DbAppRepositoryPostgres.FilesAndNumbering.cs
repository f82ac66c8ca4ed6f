/*
 * Implements the PostgreSQL side of the repository for file records, audit entries, user rights,
 * storage directories and document numbering, each method sending one or two SQL statements
 * through the base class helpers. The edit methods insert when Id is null and read the new id back
 * with RETURNING; otherwise they update the row. Document numbering goes through
 * Numbering_FindAsync, which picks the active numbering for a company and document type and works
 * out the start of the counter's period. Numbering_GetDocumentNumberAsync and
 * Numbering_SetCounterAsync then read, increment or overwrite the single counter row stored for
 * each numbering and period start.
 */
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Data.Core;
using System.Data.Common;

namespace Fenvanex.Framework.Net.Data.PostgreSQL;

/// <summary>
/// Fichiers, audit, droits, répertoires de stockage et numérotations (schéma app_*).
/// </summary>
public partial class DbAppRepositoryPostgres<TSettings, TAuthenticatedUser>
    : DbAppRepositoryBase<TSettings, TAuthenticatedUser>
    where TSettings : DataSettingsBase
    where TAuthenticatedUser : AuthenticatedUserBase
{
    /// <summary>
    /// Inserts when Id is null and writes the id returned by RETURNING back into itemToEdit, so the
    /// caller's object carries its new key. Otherwise it updates the row with that Id.
    /// encryption_key_size is written only by the INSERT, so the UPDATE keeps the stored value.
    /// </summary>
    public override async Task<int?> AppFile_EditAsync(AppFileToEdit itemToEdit, DbTransaction? transaction = null)
    {
        if (itemToEdit.Id == null)
            itemToEdit.Id = await ExecuteScalarAsync<int?>(@"
INSERT INTO app_file(storage_directory_id, size, checksum, created_date, extension, name, storage_name, comment, encryption_key_size)
  VALUES (@StorageDirectoryId, @Size, @Checksum, @CreatedDate, @Extension, @Name, @StorageName, @Comment, @EncryptionKeySize)
  RETURNING id;
", new
            {
                itemToEdit.StorageDirectoryId,
                itemToEdit.Size,
                itemToEdit.Checksum,
                itemToEdit.CreatedDate,
                itemToEdit.Extension,
                itemToEdit.Name,
                itemToEdit.StorageName,
                itemToEdit.Comment,
                itemToEdit.EncryptionKeySize
            });
        else
            await ExecuteAsync(@"
UPDATE app_file
  SET storage_directory_id=@StorageDirectoryId, 
  size=@Size,
  checksum=@Checksum,
  created_date=@CreatedDate,
  extension=@Extension,
  name=@Name,
  storage_name=@StorageName,
  comment=@Comment
  WHERE id = @Id;
            ", new
            {
                itemToEdit.Id,
                itemToEdit.StorageDirectoryId,
                itemToEdit.Size,
                itemToEdit.Checksum,
                itemToEdit.CreatedDate,
                itemToEdit.Extension,
                itemToEdit.Name,
                itemToEdit.StorageName,
                itemToEdit.Comment
            });

        // For an update this is the Id passed in; for an insert it is the id just read back.
        return itemToEdit.Id;

    }

    public override async Task<AppFileToEdit?> AppFile_GetForEdit(int appFileId, DbTransaction? transaction = null)
    {
        // SELECT * relies on the mapper matching app_file columns to AppFileToEdit properties. The
        // result is null when no row has that id.
        return await QueryFirstOrDefaultAsync<AppFileToEdit>("SELECT * FROM app_file WHERE id = @AppFileId", new { AppFileId = appFileId }, transaction);
    }

    public override async Task AuditTrailAddAsync(AuditTrail audit, DbTransaction? transaction = null)
    {
        // The ::jsonb casts make PostgreSQL parse OldObject and NewObject as JSON text, so both
        // must hold valid JSON or the insert fails. The whole audit object is the parameter
        // source, so its property names must match the @ names, underscores included.
        await ExecuteAsync(@"
    insert into app_audit_trail (
        user_id, software_version, event_ts, event_type, 
        old_object, new_object, event_summary
    ) values (
        @UserId, @SoftwareVersion, @Event_TS, @Event_Type, 
        @OldObject::jsonb, @NewObject::jsonb, @Event_Summary
    )", audit, transaction, "AuditTrailAddAsync", true, true);
    }

    /// <summary>
    /// Merges every right value returned for the user and company into one bit mask. For example,
    /// rights 1, 4 and 8 give 1|4|8 = 13. A null or empty list gives 0, so the result is never null
    /// despite the nullable return type.
    /// </summary>
    public override async Task<long?> User_GetRights(int userId, int companyId, DbTransaction transaction = null)
    {
        var rightsList = await User_GetAllRights( userId,  companyId,  transaction);

        // If the list is empty or null, return 0
        long rights = 0;
        if (rightsList != null && rightsList.Any())
        {
            foreach (var right in rightsList)
            {
                rights |= right; // Add each right using bitwise OR
            }
        }
        return rights ;
    }

    public override async Task<AppStorageDirectoryToList?> StorageDirectoryGetAsync(int storageDirectoryId, DbTransaction? transaction = null)
    {
        var sql = @"
  SELECT S.*
    FROM app_storage_directory S
    WHERE S.id=@Id";

        return await QueryFirstOrDefaultAsync<AppStorageDirectoryToList>(sql, new { Id = storageDirectoryId }, transaction, "StorageDirectoryGetAsync");
    }

    #region Numbering

    /// <summary>
    /// This is the shared SELECT head for the numbering queries, and callers append their own WHERE
    /// clause. The string must therefore end on the FROM clause with the N alias.
    /// </summary>
    private const string NumberingColumns = @"
SELECT N.id, N.app_company_id, N.title, N.document_type, N.counter_initialisation_mode,
       N.number_format, N.fiscal_year_start_month, N.is_active
  FROM app_numbering N";

    public override async Task<NumberingSearchResponse> Numbering_SearchAsync(NumberingSearchRequest request, DbTransaction? transaction = null)
    {
        // Each filter parameter left null makes its condition true, so a request with all three
        // null lists every numbering.
        var sql = NumberingColumns + @"
  WHERE (@IsActive IS NULL OR N.is_active=@IsActive)
    AND (@CompanyId IS NULL OR N.app_company_id=@CompanyId)
    AND (@DocumentType IS NULL OR N.document_type=@DocumentType)";

        var items = await QueryAsync<AppNumberingToList>(sql, new { request.IsActive, request.CompanyId, request.DocumentType }, transaction, "Numbering_Search");

        var response = new NumberingSearchResponse();
        var data = items.AsEnumerable();
        // The text term is applied in memory after the query, over the title and number format
        // joined by a space. Every row that passes the SQL filters is therefore loaded first.
        if (!string.IsNullOrEmpty(request.SearchTerm))
            data = data.FilterWithText(o => o.Title + " " + o.NumberFormat, request.SearchTerm);
        response.FillFromQuery(request, data);
        return response;
    }

    public override async Task<AppNumberingToEdit?> Numbering_GetForEditAsync(int numberingId, DbTransaction transaction = null)
    {
        return await QueryFirstOrDefaultAsync<AppNumberingToEdit>(NumberingColumns + " WHERE N.id=@Id", new { Id = numberingId }, transaction, "Numbering_GetForEdit");
    }

    public override async Task<int?> Numbering_EditAsync(AppNumberingToEdit itemToEdit, DbTransaction? transaction = null)
    {
        // The enum is sent as its int value, and the same parameter object serves both the insert
        // and the update.
        var param = new
        {
            itemToEdit.Id,
            itemToEdit.AppCompanyId,
            itemToEdit.Title,
            itemToEdit.DocumentType,
            CounterInitialisationMode = (int)itemToEdit.CounterInitialisationMode,
            itemToEdit.NumberFormat,
            itemToEdit.FiscalYearStartMonth,
            itemToEdit.IsActive
        };

        // Inserts when Id is null and writes the id read back by RETURNING into itemToEdit;
        // otherwise it updates the row with that Id.
        if (itemToEdit.Id == null)
            itemToEdit.Id = await ExecuteScalarAsync<int?>(@"
INSERT INTO app_numbering(app_company_id, title, document_type, counter_initialisation_mode, number_format, fiscal_year_start_month, is_active)
  VALUES (@AppCompanyId, @Title, @DocumentType, @CounterInitialisationMode, @NumberFormat, @FiscalYearStartMonth, @IsActive)
  RETURNING id;", param, transaction, "Numbering_Edit");
        else
            await ExecuteAsync(@"
UPDATE app_numbering
  SET app_company_id=@AppCompanyId,
      title=@Title,
      document_type=@DocumentType,
      counter_initialisation_mode=@CounterInitialisationMode,
      number_format=@NumberFormat,
      fiscal_year_start_month=@FiscalYearStartMonth,
      is_active=@IsActive
  WHERE id=@Id;", param, transaction, "Numbering_Edit");

        return itemToEdit.Id;
    }

    /// <summary>
    /// Numérotation active du type de document pour la société, début de l'exercice fiscal de la date
    /// (null sans mois de début d'exercice) et début de la période du compteur selon le mode de
    /// réinitialisation : un compteur par numérotation et par période.
    /// </summary>
    private async Task<(AppNumberingToEdit? Numbering, DateTime PeriodStart, DateTime? FiscalYearStart)> Numbering_FindAsync(short? documentType, int? companyId, DateTime? documentDate, DbTransaction? transaction)
    {
        // ORDER BY id with LIMIT 1 takes the lowest id when several active numberings exist for
        // the same company and document type, so the choice stays the same from call to call.
        var numbering = await QueryFirstOrDefaultAsync<AppNumberingToEdit>(NumberingColumns + @"
  WHERE N.is_active=true AND N.app_company_id=@CompanyId AND N.document_type=@DocumentType
  ORDER BY N.id
  LIMIT 1", new { CompanyId = companyId, DocumentType = documentType }, transaction, "Numbering_Find");

        // The time of day is dropped so period starts compare as plain dates, and a missing
        // document date means today.
        var date = (documentDate ?? DateTime.Now).Date;
        // Without a matching numbering both callers return an empty response, so the date returned
        // here goes unused.
        if (numbering == null) return (null, date, null);

        DateTime? fiscalYearStart = null;
        // A null month, or one outside 1 to 12, leaves fiscalYearStart null. Otherwise the fiscal
        // year starts in the document's year once the start month is reached, and in the year
        // before if not. With start month 4, a February document gives April 1 of the previous
        // year, and a May document gives April 1 of the same year.
        if (numbering.FiscalYearStartMonth is int month && month >= 1 && month <= 12)
            fiscalYearStart = new DateTime(date.Month >= month ? date.Year : date.Year - 1, month, 1);

        // The period start is part of the counter row's key, so each new period starts a fresh
        // counter at 1. Year and Month give the first day of the year or month. Both fiscal modes
        // use the fiscal year start, or January 1 when no valid start month is set. Any other mode
        // gets one fixed date, so its counter is never reset.
        var periodStart = numbering.CounterInitialisationMode switch
        {
            CounterInitialisationMode.Year => new DateTime(date.Year, 1, 1),
            CounterInitialisationMode.Month => new DateTime(date.Year, date.Month, 1),
            CounterInitialisationMode.FiscalYearStart or CounterInitialisationMode.FiscalYearEnd => fiscalYearStart ?? new DateTime(date.Year, 1, 1),
            _ => new DateTime(1900, 1, 1)
        };
        return (numbering, periodStart, fiscalYearStart);
    }

    public override async Task<NumberingGetDocumentNumberResponse> Numbering_GetDocumentNumberAsync(NumberingGetDocumentNumberRequest request, DbTransaction? transaction = null)
    {
        var (numbering, periodStart, fiscalYearStart) = await Numbering_FindAsync(request.DocumentType, request.CompanyId, request.DocumentDate, transaction);
        // Returns an empty response, with a null counter, when no active numbering matches.
        if (numbering == null) return new NumberingGetDocumentNumberResponse();

        // One counter row exists for each numbering id and period start, and both branches below
        // use this key.
        var param = new { NumberingId = numbering.Id, PeriodStart = periodStart };
        // With Previsualise set, the stored value plus 1 is returned without writing: no row gives
        // 0 + 1 = 1, and a stored 41 gives 42. That number is not reserved. Otherwise the upsert
        // creates the row at 1 or adds 1 to it in one statement and returns the value after the
        // change. Two calls for the same period therefore get different numbers.
        int? counter;
        // Prévisualisation : valeur que prendrait le compteur, sans l'enregistrer.
        if (request.Previsualise)
            counter = (await ExecuteScalarAsync<int?>(@"
SELECT counter_value FROM app_numbering_counter
  WHERE numbering_id=@NumberingId AND period_start_date=@PeriodStart", param, transaction, "Numbering_GetDocumentNumber") ?? 0) + 1;
        else
            counter = await ExecuteScalarAsync<int?>(@"
INSERT INTO app_numbering_counter(numbering_id, period_start_date, counter_value)
  VALUES (@NumberingId, @PeriodStart, 1)
  ON CONFLICT (numbering_id, period_start_date) DO UPDATE SET counter_value = app_numbering_counter.counter_value + 1
  RETURNING counter_value;", param, transaction, "Numbering_GetDocumentNumber");

        // The response returns the raw counter together with the format, mode and fiscal year
        // start; no number text is built here.
        return new NumberingGetDocumentNumberResponse
        {
            CounterValue = counter,
            CounterInitialisationMode = numbering.CounterInitialisationMode,
            NumberFormat = numbering.NumberFormat,
            FiscalYearStartDate = fiscalYearStart
        };
    }

    public override async Task<NumberingSetCounterResponse> Numbering_SetCounterAsync(NumberingSetCounterRequest request, DbTransaction? transaction = null)
    {
        // The period is found from DocumentDate exactly as in Numbering_GetDocumentNumberAsync, so
        // only the counter of that date's period changes.
        var (numbering, periodStart, fiscalYearStart) = await Numbering_FindAsync(request.DocumentType, request.CompanyId, request.DocumentDate, transaction);
        if (numbering == null) return new NumberingSetCounterResponse();

        // EXCLUDED.counter_value is the value the INSERT proposed, so an existing row is
        // overwritten rather than incremented. A null CounterValueToSet stores 0, which makes the
        // next numbered document of that period get 1.
        var counter = await ExecuteScalarAsync<int?>(@"
INSERT INTO app_numbering_counter(numbering_id, period_start_date, counter_value)
  VALUES (@NumberingId, @PeriodStart, @CounterValue)
  ON CONFLICT (numbering_id, period_start_date) DO UPDATE SET counter_value = EXCLUDED.counter_value
  RETURNING counter_value;", new { NumberingId = numbering.Id, PeriodStart = periodStart, CounterValue = request.CounterValueToSet ?? 0 }, transaction, "Numbering_SetCounter");

        return new NumberingSetCounterResponse
        {
            CounterValue = counter,
            CounterInitialisationMode = numbering.CounterInitialisationMode,
            NumberFormat = numbering.NumberFormat,
            FiscalYearStartDate = fiscalYearStart
        };
    }

    #endregion
}
