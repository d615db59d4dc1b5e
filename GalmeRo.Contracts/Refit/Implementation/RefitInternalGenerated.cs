/*
 * Turns calls on IMasterTaskService into HTTP requests by handing each one to a Refit
 * IRequestBuilder. Every method packs its arguments into an object array in parameter order. It
 * then asks the builder for the request function that matches the method name and a static array
 * of parameter types, runs that function with the shared HttpClient, and awaits the
 * Task<IActionResult> it yields. The client and the builder are fixed at construction and shared
 * by all calls. The empty module initializer and its DynamicDependency on Generated ask the
 * trimmer to keep Generated and all its members, including the nested service class.
 */
#pragma warning disable
namespace Refit.Implementation
{
    /// <summary>
    /// The dependency injection container used to resolve <see cref="GalmeRo.Contracts.Contracts.Endpoints.V2.IMasterTaskService"/>.
    /// </summary>
    /// <remarks>This type is excluded from code coverage since it's not expected to be referenced directly in user code.</remarks>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::GalmeRo.ContractsRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude = true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static class Generated
    {
        /// <summary>
        /// Initializes the .NET module that references the auto-generated Refit interface implementations.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All, typeof(global::Refit.Implementation.Generated))]
        public static void Initialize()
        {
        }
    
        /// <inheritdoc />
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::GalmeRo.ContractsRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class GalmeRoContractsContractsEndpointsV2IMasterTaskService : global::GalmeRo.Contracts.Contracts.Endpoints.V2.IMasterTaskService
        {
            /// <summary>The underlying <see cref="global::System.Net.Http.HttpClient"/> instance to use to perform requests.</summary>
            public global::System.Net.Http.HttpClient Client { get; }
    
            /// <summary>Creates a new instance of <see cref="GalmeRoContractsContractsEndpointsV2IMasterTaskService"/>.</summary>
            /// <param name="client">The <see cref="global::System.Net.Http.HttpClient"/> instance to use to perform requests.</param>
            /// <param name="requestBuilder">The <see cref="global::Refit.IRequestBuilder"/> instance to use to build the requests to send.</param>
            public GalmeRoContractsContractsEndpointsV2IMasterTaskService(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                // Kept as a get-only property, so every request this instance sends goes through
                // the HttpClient passed in here.
                Client = client;
                // No null check is made, so a null builder is first noticed when a method calls
                // BuildRestResultFuncForMethod on it.
                this.requestBuilder = requestBuilder;
            }
    
            /// <summary>
            /// Readonly and set only in the constructor; every method uses it to look up the
            /// request function by method name and parameter types.
            /// </summary>
            private readonly global::Refit.IRequestBuilder requestBuilder;
    
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> List(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionListRequest request)
            {
                // Arguments go in the same order as the method's parameters and must stay aligned
                // with the types in ______typeParameters.
                var ______arguments = new object[] { request };
                // The function from the builder is called with Client and the arguments. Its
                // result is cast to Task<IActionResult>, so any other result type throws
                // InvalidCastException here. ConfigureAwait(false) lets the continuation run
                // without returning to the caller's synchronization context.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("List", ______typeParameters        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Static, so it is built once and reused by every call; together with "List" it tells
            /// the builder which interface method to describe.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionListRequest) };
    
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> GetById(long id)
            {
                // The long id is boxed into the object array on each call.
                var ______arguments = new object[] { id };
                // Same lookup as List, keyed by "GetById" and ______typeParameters0; the request's
                // route and verb are decided by the builder, not here.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("GetById", ______typeParameters0        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Holds only typeof(long); if GetById's signature changes, this array must change with
            /// it or the lookup stops matching.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(long) };
    
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> Create(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionCreateRequest request, string fields)
            {
                // The order request, then fields, follows the signature of Create and the two
                // entries of ______typeParameters1.
                var ______arguments = new object[] { request, fields };
                // fields is passed as a plain string argument; how it appears in the request is up
                // to the builder.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Create", ______typeParameters1        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Two types, in the same order as the arguments array in Create.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionCreateRequest), typeof(string) };
    
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> Update(long id, global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionUpdateRequest request)
            {
                // id comes first and request second; swapping them here without also swapping
                // ______typeParameters2 would give the builder mismatched values.
                var ______arguments = new object[] { id, request };
                // Awaited and cast exactly like the other methods; only the method name and the
                // type array differ.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Update", ______typeParameters2        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Order matches Update's parameters: long first, then the update request type.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(long), typeof(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionUpdateRequest) };
    
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> Delete(long id)
            {
                // One boxed id, as in GetById.
                var ______arguments = new object[] { id };
                // Keyed by "Delete"; the builder's function receives the id at index 0 of the
                // array.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Delete", ______typeParameters3        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// A separate array from ______typeParameters0 although both hold only long; each
            /// method keeps its own.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(long) };
    
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> Start(long id)
            {
                // Start takes only the id, packed the same way as Delete.
                var ______arguments = new object[] { id };
                // The lookup key is the string "Start", so renaming the interface method without
                // changing this literal breaks the match.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Start", ______typeParameters4        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Single long entry matching Start(long id).
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(long) };
    
            /// <inheritdoc />
            public async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> Stop(long id)
            {
                // Same single-argument packing as Start.
                var ______arguments = new object[] { id };
                // Keyed by "Stop" with ______typeParameters5.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Stop", ______typeParameters5        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Single long entry matching Stop(long id).
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(long) };
    
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> global::GalmeRo.Contracts.Contracts.Endpoints.V2.IMasterTaskService.List(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionListRequest request)
            {
                // Explicit implementation: calls made through an IMasterTaskService reference run
                // this body rather than the public List above, so the two bodies have to be
                // changed together.
                var ______arguments = new object[] { request };
                // Same lookup as the public List, but it uses its own type array
                // ______typeParameters6.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("List", ______typeParameters6        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Same contents as ______typeParameters, held in a separate static array.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionListRequest) };
    
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> global::GalmeRo.Contracts.Contracts.Endpoints.V2.IMasterTaskService.GetById(long id)
            {
                // Interface calls to GetById land here rather than in the public method.
                var ______arguments = new object[] { id };
                // Keyed by "GetById" with ______typeParameters7.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("GetById", ______typeParameters7        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Mirrors ______typeParameters0.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(long) };
    
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> global::GalmeRo.Contracts.Contracts.Endpoints.V2.IMasterTaskService.Create(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionCreateRequest request, string fields)
            {
                // Interface calls to Create land here; argument order again follows the signature.
                var ______arguments = new object[] { request, fields };
                // Keyed by "Create" with ______typeParameters8.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Create", ______typeParameters8        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Mirrors ______typeParameters1: the create request type, then string.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionCreateRequest), typeof(string) };
    
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> global::GalmeRo.Contracts.Contracts.Endpoints.V2.IMasterTaskService.Update(long id, global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionUpdateRequest request)
            {
                // Interface calls to Update land here; id first, then request.
                var ______arguments = new object[] { id, request };
                // Keyed by "Update" with ______typeParameters9.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Update", ______typeParameters9        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Mirrors ______typeParameters2.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(long), typeof(global::GalmeRo.Contracts.Requests.V2.Works.WorkDefinitionUpdateRequest) };
    
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> global::GalmeRo.Contracts.Contracts.Endpoints.V2.IMasterTaskService.Delete(long id)
            {
                // Interface calls to Delete land here.
                var ______arguments = new object[] { id };
                // Keyed by "Delete" with ______typeParameters10.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Delete", ______typeParameters10        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Single long entry, as in ______typeParameters3.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(long) };
    
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> global::GalmeRo.Contracts.Contracts.Endpoints.V2.IMasterTaskService.Start(long id)
            {
                // Interface calls to Start land here.
                var ______arguments = new object[] { id };
                // Keyed by "Start" with ______typeParameters11.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Start", ______typeParameters11        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Single long entry, as in ______typeParameters4.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters11 = new global::System.Type[] { typeof(long) };
    
            /// <inheritdoc />
            async global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult> global::GalmeRo.Contracts.Contracts.Endpoints.V2.IMasterTaskService.Stop(long id)
            {
                // Interface calls to Stop land here.
                var ______arguments = new object[] { id };
                // Keyed by "Stop" with ______typeParameters12.
                return await ((global::System.Threading.Tasks.Task<global::Microsoft.AspNetCore.Mvc.IActionResult>)requestBuilder.BuildRestResultFuncForMethod("Stop", ______typeParameters12        )(Client, ______arguments)).ConfigureAwait(false);
            }
    
            /// <summary>
            /// Single long entry, as in ______typeParameters5.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters12 = new global::System.Type[] { typeof(long) };
        }
    }
}
namespace GalmeRo.ContractsRefitInternalGenerated
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Marker attribute with no logic of its own; AttributeUsage lets it sit on types, members,
    /// interfaces and delegates, and here it is applied to Generated, its nested service class and
    /// Initialize.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : global::System.Attribute
    {
        /// <summary>
        /// Plain public field, false unless set as a named argument such as AllMembers = true; the
        /// usages here leave it false.
        /// </summary>
        public bool AllMembers;

        /// <summary>
        /// Also a plain field defaulting to false, and no usage here sets it.
        /// </summary>
        public bool Conditional;
    }
}
#pragma warning restore
