// Namespaces that whole folders use without using lines of their own: the GalmeRo.Infrastructure entity selectors
// (entities, IIncludableQueryable, FirstOrDefaultAsync) and the GalmeRo.BusinessLogic Specifications
// (Expression<>), and the GalmeRo.BusinessLogic list services' string Where/OrderBy (System.Linq.Dynamic.Core).
global using System.Linq.Expressions;
global using Microsoft.EntityFrameworkCore;
global using Microsoft.EntityFrameworkCore.Query;
global using GalmeRo.Common.Models.Entities;
global using System.Linq.Dynamic.Core;
