using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Shared.Data.DbContexts;

#nullable disable

namespace Migrations.SqlServer.Data.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20251104103332_AddLotTypeIdToProductType")]
    public partial class AddLotTypeIdToProductType : Migration
    {
        /// <summary>
        /// The migrations tool instantiates this class through a public parameterless constructor;
        /// keep one available.
        /// </summary>
        public AddLotTypeIdToProductType()
        { }

    }
}
