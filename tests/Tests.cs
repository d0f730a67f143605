/*
 * Builds the service through its DI registration against a local PostgreSQL. It then walks one
 * application's keys through bulk save, upsert, filtered paging, and single and bulk delete.
 */
#:project ../src/GALREVAN.LanguagesService.Business
#:package xunit.v3@3.2.2
#:property PublishAot=false
namespace GALREVAN.LanguagesService.Business.Tests
{
    using GALREVAN.Languages.Entities;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Xunit;

    public class LanguageServiceTests
    {
        [Fact]
        public async Task EveryJobRunsThroughTheRegistration()
        {
            var service = new ServiceCollection().RegisterLanguagesServiceComponents(new ConfigurationManager { ["LanguagesDbSettings:ConnectionString"] = "Host=localhost;Username=postgres;Password=postgres" }).BuildServiceProvider().GetRequiredService<ILanguageService>();
            // Fresh ids keep rows from earlier runs out of the results, since the table persists.
            Guid app = Guid.NewGuid(), editor = Guid.NewGuid();
            var keys = new[] { "xb", "b1", "b2", "c" };

            await service.SaveAsync(app, keys.Select(k => new LanguageValue { Key = k }), app);
            await service.SaveAsync(app, new LanguageValue { Key = "b1", Value = "new" }, editor);
            Assert.Equal(editor, (await service.GetAsync(app, "b1")).UpdatedBy);
            // Keys containing b sort as b1, b2, xb, and the offset 1*2 skips two of them, leaving
            // only xb.
            Assert.Equal("xb", (await service.GetAllAsync(app, new Models.LanguageQueryModel { LanguageKey = "b", PageIndex = 1, PageSize = 2 })).Items.Single().Key);
            Assert.Equal("new", (await service.DeleteAsync(app, "b1")).Value);
            Assert.Null(await service.GetAsync(app, "b1"));
            // b1 was already deleted, so only b2 comes back.
            Assert.Equal(new[] { "b2" }, await service.DeleteManyAsync(app, keys.Where(k => k[0] == 'b')));
        }
    }
}
