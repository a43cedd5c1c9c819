// Stand-in for the host program that loads the plug-in, played in-process: not the real host. It
// implements the operation, notification and integration services and the log, installs them into
// PluginContext, keeps each registration until its disposable is disposed, answers
// CallExternalOperation with the operation registered under that name in this process (which
// plays the main terminal), keeps orders and their external data, prints messages and pop-ups, and
// raises the notifications and the cheque hooks when told to. There is no licence server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public sealed class FrontHost : IOperationService, INotificationService, IPluginIntegrationService, ILog, IViewManager,
        ICashRegisterInfo, IUser, ICredentials
    {
        private readonly string _dataFolder;
        private readonly TextWriter _output;
        private readonly List<IChequeTaskProcessor> _processors = new List<IChequeTaskProcessor>();
        private readonly Dictionary<string, Func<(byte[] data, string name, int moduleId, Guid terminalId), byte[]>> _operations = new();
        private readonly Notification<(CultureInfo culture, CultureInfo uiCulture)> _cultureChanged = new();
        private readonly Notification<(IOrder order, IReadOnlyCollection<IOrderRootItem> items, IReadOnlyCollection<IOrderCompoundItemComponent> components,
            IReadOnlyCollection<IOrderModifierItem> modifiers, IUser user, IViewManager viewManager)> _beforeAddOrderItems = new();
        private readonly Dictionary<Guid, Order> _orders = new Dictionary<Guid, Order>();
        private IFrontPlugin _plugin;
        private bool _shutdownRequested;

        /// <summary>
        /// Installs this host's services into PluginContext; the plug-in keeps its data under
        /// dataFolder and every line the host shows goes to output.
        /// </summary>
        public FrontHost(string dataFolder, TextWriter output)
        {
            _dataFolder = Path.GetFullPath(dataFolder);
            _output = output;
            PluginContext.Install(this, this, this, this, Shutdown);
        }

        /// <summary>This terminal's settings: its role and culture.</summary>
        public HostTerminalSettings Settings { get; } = new HostTerminalSettings
        {
            IsMainTerminal = true,
            Culture = CultureInfo.CurrentCulture,
            UICulture = CultureInfo.CurrentUICulture
        };

        /// <summary>
        /// Here the terminal id is new in every run, while a real terminal keeps one id.
        /// </summary>
        public ITerminal Terminal { get; } = new Terminal(Guid.NewGuid());

        /// <summary>The cheque processors, external operations and subscriptions not yet released.</summary>
        public int Registrations => _processors.Count + _operations.Count + _cultureChanged.Count + _beforeAddOrderItems.Count;

        /// <summary>Constructs the plug-in; a plug-in that asked to shut down meanwhile is unloaded at once.</summary>
        public void Load(Func<IFrontPlugin> create)
        {
            _shutdownRequested = false;
            _plugin = create();
            if (_shutdownRequested)
                Shutdown();
        }

        public void Unload()
        {
            _plugin?.Dispose();
            _plugin = null;
        }

        public Order GetOrder(Guid id, string name)
        {
            if (!_orders.TryGetValue(id, out var order))
                _orders[id] = order = new Order(id, name);
            return order;
        }

        /// <summary>The cashier adds items to an order; a subscriber's exception refuses the add.</summary>
        public void AddOrderItems(Order order, IReadOnlyCollection<IOrderRootItem> items)
        {
            // Only the subscribers run: this stub never stores the items in the order, whereas the
            // real host adds them when no subscriber refuses.
            _beforeAddOrderItems.Raise((order, items, new IOrderCompoundItemComponent[0], new IOrderModifierItem[0], this, this));
        }

        /// <summary>Prints a cheque through every cheque processor; a processor's exception refuses it.</summary>
        public void PrintCheque(ChequeTask chequeTask, CashRegisterChequeExtensions chequeExtensions)
        {
            // No fiscal register acts between these two passes, and every After hook receives an
            // empty PostResult; in the real host the register prints the cheque between the Before
            // and After hooks.
            foreach (var processor in _processors.ToList())
                processor.BeforeDoChequeAction(chequeTask, this, chequeExtensions, this);
            foreach (var processor in _processors.ToList())
                processor.AfterDoChequeAction(chequeTask, new PostResult(), this, this, this);
        }

        public void ChangeCulture(CultureInfo culture, CultureInfo uiCulture)
        {
            Settings.Culture = culture;
            Settings.UICulture = uiCulture;
            _cultureChanged.Raise((culture, uiCulture));
        }

        private void Shutdown()
        {
            _shutdownRequested = true;
            // Asked from the plug-in's constructor, the unload waits until Load has the plug-in.
            if (_plugin == null)
                return;
            Unload();
            _output.WriteLine("plug-in shut down");
        }

        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor)
        {
            _processors.Add(processor);
            return new Registration(() => _processors.Remove(processor));
        }

        public IDisposable RegisterExternalOperation(string serviceName, string operationName,
            Func<(byte[] data, string name, int moduleId, Guid terminalId), byte[]> operation)
        {
            var key = serviceName + "." + operationName;
            _operations.Add(key, operation);
            return new Registration(() => _operations.Remove(key));
        }

        public byte[] CallExternalOperation(int moduleId, string serviceName, string operationName, byte[] data, ITerminal terminal)
        {
            if (!_operations.TryGetValue(serviceName + "." + operationName, out var operation))
                throw new InvalidOperationException($"Terminal {terminal.Id} has no operation {serviceName}.{operationName}.");
            return operation((data, operationName, moduleId, Terminal.Id));
        }

        public HostTerminalSettings GetHostTerminalSettings() => Settings;

        /// <summary>
        /// This stub always reports this terminal as the main one, even when
        /// Settings.IsMainTerminal is false, so every external call is answered in this process;
        /// the real host names the group's actual main terminal.
        /// </summary>
        public HostTerminalsGroup GetHostTerminalsGroup() => new HostTerminalsGroup { MainTerminal = Terminal };

        public IOrder GetOrderById(Guid orderId) => _orders[orderId];

        public void AddOrderExternalData(string key, ExternalDataItem value, IOrder order, ICredentials credentials)
        {
            var hostOrder = _orders[order.Id];
            hostOrder.ExternalData[key] = value.Value;
            _output.WriteLine($"external data {hostOrder.Name} {key}: {value.Value}");
        }

        public ICredentials GetDefaultCredentials() => this;

        public void AddNotificationMessage(string message, string source) => _output.WriteLine("notification: " + message);

        public void AddErrorMessage(string message, string source) => _output.WriteLine("error: " + message);

        public IObservable<(CultureInfo culture, CultureInfo uiCulture)> CurrentCultureChanged => _cultureChanged;

        public IObservable<(IOrder order, IReadOnlyCollection<IOrderRootItem> items, IReadOnlyCollection<IOrderCompoundItemComponent> components,
            IReadOnlyCollection<IOrderModifierItem> modifiers, IUser user, IViewManager viewManager)> BeforeAddOrderItems => _beforeAddOrderItems;

        public string GetDataStorageDirectoryPath() => _dataFolder;

        /// <summary>
        /// Here log lines go to standard error, not into the host's log files.
        /// </summary>
        public void Debug(string message) => Console.Error.WriteLine("DEBUG " + message);

        public void Warn(string message) => Console.Error.WriteLine("WARN  " + message);

        public void Error(string message) => Console.Error.WriteLine("ERROR " + message);

        /// <summary>
        /// In this stub the pop-up is only a printed line and does not wait for the cashier, unlike
        /// the real host's window.
        /// </summary>
        public void ShowErrorPopup(string message) => _output.WriteLine("popup: " + message);

        private sealed class Registration : IDisposable
        {
            private Action _release;

            public Registration(Action release)
            {
                _release = release;
            }

            public void Dispose()
            {
                _release?.Invoke();
                _release = null;
            }
        }

        private sealed class Notification<T> : IObservable<T>
        {
            private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();

            public int Count => _observers.Count;

            public IDisposable Subscribe(IObserver<T> observer)
            {
                _observers.Add(observer);
                return new Registration(() => _observers.Remove(observer));
            }

            public void Raise(T value)
            {
                foreach (var observer in _observers.ToList())
                    observer.OnNext(value);
            }
        }
    }

    public sealed class Order : IOrder
    {
        public Order(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }

        public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
    }

    public sealed class ProductItem : IOrderProductItem, IProduct
    {
        public ProductItem(string productName, string commodityMark)
        {
            Name = productName;
            CommodityMark = commodityMark;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public bool Deleted { get; set; }

        public string CommodityMark { get; }

        public IProduct Product => this;

        public string Name { get; }
    }

    public sealed class Terminal : ITerminal
    {
        public Terminal(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
    }
}
