#pragma warning disable CS1720, CS8321, CS0219, CS0169

namespace Filters
{
    [Bootstrap.ModuleAttribute((byte)1)]
    [Bootstrap.MarkerAttribute((byte)0)]
    internal class FilterCollection<T0> : ComponentBase<T0> where T0 : IComponentModel, new()
    {
        private sealed class TextFilter
        {
            [Bootstrap.MarkerAttribute((byte)0)]
            public string Text;

            public TextFilter()
            {
            }

            [Bootstrap.ModuleAttribute((byte)0)]
            internal bool MatchesText(Bootstrap.IRequestInfo request)
            {
                return Text.IndexOf(request.bdg(), System.StringComparison.Ordinal) >= 0;
            }
        }

        private sealed class ProviderNameFilter
        {
            [Bootstrap.MarkerAttribute((byte)0)]
            public l.qa Provider;

            public ProviderNameFilter()
            {
            }

            [Bootstrap.ModuleAttribute((byte)0)]
            internal bool MatchesProviderName(Bootstrap.IRequestInfo request)
            {
                return Provider.hlw.IndexOf(request.bdg(), System.StringComparison.Ordinal) >= 0;
            }
        }

        private sealed class TypeFilter
        {
            [Bootstrap.MarkerAttribute((byte)0)]
            public System.Type TargetType;

            public TypeFilter()
            {
            }

            [Bootstrap.ModuleAttribute((byte)0)]
            internal bool MatchesType(IRouteContext context)
            {
                return TypeComparer.cpr((System.Type)context.hlg, TargetType);
            }
        }
    }
}

namespace EvteNia.Http.Shared.Options.Fluent.Capabilities
{
    [Bootstrap.ModuleAttribute((byte)1)]
    public interface IMiddlewareBuilder
    {
        EvteNia.Http.Shared.Options.Fluent.Capabilities.IMiddlewareBuilder AddHandler(string handlerTypeName);
    }

    [Bootstrap.ModuleAttribute((byte)1)]
    public interface ISupportsMiddleware<[Bootstrap.MarkerAttribute((byte)0)] TBuilder> where TBuilder : EvteNia.Http.Shared.Options.Fluent.Capabilities.ISupportsMiddleware<TBuilder>
    {
        TBuilder WithMiddleware(System.Action<EvteNia.Http.Shared.Options.Fluent.Capabilities.IMiddlewareBuilder> configure);
    }
}

namespace Bootstrap
{
    [ModuleAttribute((byte)1)]
    [MarkerAttribute(new byte[] { (byte)0, (byte)1 })]
    internal partial class RequestPipelineModule : i.ModuleBase<m.aev>
    {
        public RequestPipelineModule() : base()
        {
            axz = new System.Collections.Generic.List<h.ajr>();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public m.yb GetRootModule()
        {
            return aya;
        }

        protected override m.aev CreateContext()
        {
            return new m.aev();
        }

        protected override n.ako CreateHandler()
        {
            aya = f.ya.dgq();
            return new r.akp<m.yb>(aya);
        }

        protected override void ConfigureServices(SimpleServiceProvider.ServiceProvider services, m.aev options)
        {
            f.wr.ddk(services);
            j.awv.him(services);
            h.aex.elu(services);
            services.Add<i.ala, n.ale>();
            services.Add<m.aev>((object)options);
            services.Add<h.ahn>((object)options);
        }

        protected override void ConfigureHost(f.yo hostOptions)
        {
            axx = fqn().Get<m.afi>();
            axy = base.fqo((h.aie)axx, (System.Collections.Generic.IReadOnlyList<Filters.tp>)null);
            fqn().Add<h.aif>((object)axy);
            axz = fqo(hostOptions.dhu());
        }

        protected override void ApplyOptions(f.yo hostOptions)
        {
            if (axz == null || !System.Linq.Enumerable.Any<h.ajr>((System.Collections.Generic.IEnumerable<h.ajr>)axz))
            {
                return;
            }

            fqn().Get<h.afh>().__nabfbd10daf8965c8860b3582(aya, (System.Collections.Generic.IEnumerable<h.ajr>)axz, fqr(), axy);
        }

        public System.Collections.Generic.List<h.ajr> GetHandlers()
        {
            return axz;
        }

        public h.aif GetMiddleware()
        {
            return axy;
        }
    }
}
