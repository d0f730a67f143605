/*
 * Stores per-application language strings as rows of one PostgreSQL table through Dapper, with
 * every statement filtered by application id. The constructor creates the table, and each method
 * then runs one statement on the shared connection. The list save calls the single-row upsert once
 * per item.
 */
namespace GALREVAN.LanguagesService.Business
{
    using Dapper;
    using GALREVAN.Framework.Common;
    using GALREVAN.Languages.Entities;
    using Npgsql;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class LanguageRepository : ILanguageRepository, ILanguageService
    {
        /// <summary>
        /// Begins with a space and ends in AND, so callers put SELECT * or DELETE before it and a
        /// key condition after it.
        /// </summary>
        private const string Where = " FROM LanguageValues WHERE ApplicationId = @applicationId AND ";

        private readonly NpgsqlConnection connection;

        public LanguageRepository(Configs.LanguagesDbSettings settings)
        {
            connection = new NpgsqlConnection(settings.ConnectionString);
            // Runs at construction, so creating the repository needs a reachable database.
            connection.Execute("CREATE TABLE IF NOT EXISTS LanguageValues (ApplicationId uuid, Key text, Value text, UpdatedBy uuid, PRIMARY KEY (ApplicationId, Key))");
        }

        public Task<LanguageValue> GetAsync(Guid applicationId, string key) =>
            connection.QuerySingleOrDefaultAsync<LanguageValue>("SELECT *" + Where + "Key = @key", new { applicationId, key });

        /// <summary>
        /// A null filter becomes '' and strpos of '' is 1, so every key matches; otherwise only
        /// keys containing the text match. PageIndex is zero-based: index 1 with size 2 skips two
        /// rows.
        /// </summary>
        public async Task<Pagination<LanguageValue>> GetAllAsync(Guid applicationId, Models.LanguageQueryModel queryModel) =>
            new Pagination<LanguageValue> { Items = await connection.QueryAsync<LanguageValue>("SELECT *" + Where + "strpos(Key, COALESCE(@LanguageKey, '')) > 0 ORDER BY Key LIMIT @PageSize OFFSET @PageIndex * @PageSize", new { applicationId, queryModel.LanguageKey, queryModel.PageSize, queryModel.PageIndex }) };

        /// <summary>
        /// A clash on (ApplicationId, Key) overwrites Value and UpdatedBy, and RETURNING yields the
        /// row as stored.
        /// </summary>
        public Task<LanguageValue> SaveAsync(Guid applicationId, LanguageValue language, Guid actorId) =>
            connection.QuerySingleAsync<LanguageValue>("INSERT INTO LanguageValues VALUES (@applicationId, @Key, @Value, @actorId) ON CONFLICT (ApplicationId, Key) DO UPDATE SET Value = EXCLUDED.Value, UpdatedBy = EXCLUDED.UpdatedBy RETURNING *", new { applicationId, language.Key, language.Value, actorId });

        public async Task<IEnumerable<LanguageValue>> SaveAsync(Guid applicationId, IEnumerable<LanguageValue> languageValues, Guid actorId)
        {
            var saved = new List<LanguageValue>();
            // Each save is awaited before the next, so one command uses the shared connection at a
            // time. With no transaction, a failure part-way leaves the earlier rows saved.
            foreach (var language in languageValues)
                saved.Add(await SaveAsync(applicationId, language, actorId));
            return saved;
        }

        public Task<LanguageValue> DeleteAsync(Guid applicationId, string key) =>
            connection.QuerySingleOrDefaultAsync<LanguageValue>("DELETE" + Where + "Key = @key RETURNING *", new { applicationId, key });

        /// <summary>
        /// Only keys that existed and were removed come back.
        /// </summary>
        public Task<IEnumerable<string>> DeleteManyAsync(Guid applicationId, IEnumerable<string> keys) =>
            connection.QueryAsync<string>("DELETE" + Where + "Key = ANY(@keys) RETURNING Key", new { applicationId, keys = new List<string>(keys) });
    }
}
