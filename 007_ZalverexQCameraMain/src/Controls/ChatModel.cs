/*
 * Backs a chat window. ChatViewModel holds the user's input, the sent ChatMessage items, up to
 * three picked image thumbnails and one growing AIResponse string that the view binds to.
 * SendAsync appends the prompt and sends it, with the thumbnail file paths, through
 * DoubaoChatWithWebSearch. Each streamed chunk goes to ResponsesApiResult.Parse on the UI thread,
 * and the view model's two handlers on ResponsesApiResult's static events append output and run
 * the web-search tool call. The send and any tool call share one CancellationTokenSource field, so
 * cancelling acts on whichever of them started last. ListBoxBehavior is an attached property that
 * scrolls a ListBox to each item added to its source.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Newtonsoft.Json;
using Zalverex.QCamera.Main.Helper;
using Zalverex.JalteVio.Controls;
using Zalverex.JalteVio.UI;
using VolcEngine;
using Control = System.Windows.Controls.Control;
using Grid = System.Windows.Controls.Grid;
using System.Security.Policy;
using MessageBox = System.Windows.MessageBox;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using SelectionMode = System.Windows.Controls.SelectionMode;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using Microsoft.Win32;
using Application = System.Windows.Application;

namespace Zalverex.QCamera.Main.Controls
{
    /// <summary>
    /// One chat entry; its setters go through SetField, so PropertyChanged fires only when a value
    /// actually differs.
    /// </summary>
    public class ChatMessage : INotifyPropertyChanged
    {
        private string _avatar; // 头像资源路径
        private string _sender; // 发送者显示名（可选）
        private string _content; // 消息正文
        private DateTime _time; // 发送时间
        private bool _isSender; // true=自己发出, false=对方回复

        /// <summary>消息内容</summary>
        public string Content
        {
            get => _content;
            set => SetField(ref _content, value);
        }

        /// <summary>发送时间</summary>
        public DateTime Time
        {
            get => _time;
            set => SetField(ref _time, value);
        }

        /// <summary>是否当前用户发送</summary>
        public bool IsSender
        {
            get => _isSender;
            set => SetField(ref _isSender, value);
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {


            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, string propertyName = null)
        {


            // EqualityComparer<T>.Default compares strings by value and DateTime by ticks, so
            // assigning the same text again returns false and raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            // propertyName defaults to null and no caller here passes one, so every change raises
            // PropertyChanged with a null name, which WPF bindings treat as all properties having
            // changed.
            OnPropertyChanged(propertyName);
            return true;
        }
    }



    public class ChatViewModel : INotifyPropertyChanged
    {
        // 事件处理

        private readonly Action<ResponsesApiResult.E_Status, string> _statusChangedHandler;
        private readonly Action<string> _functionCallHandler;

        public Action<ResponsesApiResult.E_Status, string> StatusChangedHandler => _statusChangedHandler;

        public Action<string> FunctionCallHandler => _functionCallHandler;

        private CancellationTokenSource _cts;


        /// <summary>
        /// Both handlers are built once here and kept in readonly fields so the same delegate
        /// instances can later be removed with -=; a fresh lambda would not match the subscribed
        /// one.
        /// </summary>
        public ChatViewModel()
        {
            // 构造函数
            _statusChangedHandler = (ResponsesApiResult.E_Status status, string output) =>
            {
                // 处理状态变更
                // 更新UI或执行其他操作

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Dispatcher.Invoke moves the append onto the UI thread; when it is already
                    // called from the UI thread, as through the Parse call in SendAsync, it runs
                    // synchronously.
                    if (!string.IsNullOrEmpty(output))
                    {
                        AIResponse += output;
                    }
                });

                // After Status_AllCompleted both handlers are detached, so later events reach this
                // view model only once SendAsync subscribes again.
                if (status == ResponsesApiResult.E_Status.Status_AllCompleted)
                {
                    // 所有状态完成，取消事件注册
                    ResponsesApiResult.OnStatusChanged -= _statusChangedHandler;
                    ResponsesApiResult.OnFunctionCall -= _functionCallHandler;
                }

            };

            // 启用后直接执行了
            _functionCallHandler = (string call_id) =>
            {
                // Replacing the source here means CancelSendAsync now cancels this tool call
                // rather than the original send; the new token also expires after 2 minutes.
                _cts?.Dispose();
                var timeout = TimeSpan.FromMinutes(2);
                _cts = new CancellationTokenSource(timeout);
                // 处理函数调用
                // 请求联网工具调用
                var token = _cts.Token;
                Task.Run(() =>
                {
                    // The blocking SendRequest runs on a pool thread with the web-search payload
                    // built from call_id; its result gets a line break and is appended on the UI
                    // thread.
                    var result = _doubaoChat.SendRequest(_doubaoChat.GetCallWebSearchJsonString(call_id), token)+"\r\n";

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!string.IsNullOrEmpty(result))
                        {
                            AIResponse += result;
                        }
                    });
                });
            };
        }

        /// <summary>
        /// The class is not IDisposable; ZalverexAIWindow calls this on close. Because the events
        /// are static, a handler left attached would keep this view model reachable and still
        /// receive parse events.
        /// </summary>
        public void Dispose() 
        {
            // 取消事件注册
            ResponsesApiResult.OnStatusChanged -= _statusChangedHandler;
            ResponsesApiResult.OnFunctionCall -= _functionCallHandler;
        }

        // 消息列表
        public ObservableCollection<ChatMessage> Messages { get; } = new ObservableCollection<ChatMessage>();

        private string _inputText;
        public event PropertyChangedEventHandler PropertyChanged;
        public string InputText
        {
            get => _inputText;
            set => SetField(ref _inputText, value);
        }

        /// <summary>
        /// Left at default(Visibility), which is Visible, so the welcome area shows until the first
        /// send.
        /// </summary>
        private Visibility _welcomeVisibility;

        public Visibility WelcomeVisibility
        {
            get => _welcomeVisibility;
            set => SetField(ref _welcomeVisibility, value);
        }
        private Visibility _AIResponseVisibility = Visibility.Collapsed;

        public Visibility AIResponseVisibility
        {
            get => _AIResponseVisibility;
            set => SetField(ref _AIResponseVisibility, value);
        }



        private string _AIResponse;

        /// <summary>
        /// The whole transcript is kept as one string: the prompt lines, the elapsed-time note, the
        /// streamed output, tool results and error text are all appended here.
        /// </summary>
        public string AIResponse
        {
            get => _AIResponse;
            set => SetField(ref _AIResponse, value);
        }

        //首个Token
        private bool FirstToken { get; set; } = true;

        //思考结束
        private bool ReasoningEnd { get; set; } = false;

        private DoubaoChatWithWebSearch _doubaoChat = new DoubaoChatWithWebSearch();


        public DoubaoChatConfig Config => _doubaoChat.Config;


        /// <summary>
        /// Restarted for each send; its elapsed time is written once, when the first streamed chunk
        /// arrives.
        /// </summary>
        private Stopwatch MyStopwatch = new Stopwatch();


        public ICommand SendCommand
        {

            get
            {
                // Each read of this property builds a new AsyncRelayCommand, with CanSend as its
                // can-execute check.
                return new AsyncRelayCommand(SendAsync, CanSend);
            }
        }
        /// <summary>
        /// Switches the view from the welcome area to the response area, then for non-blank input
        /// records the message, attaches the handlers, collects and clears the thumbnails, and
        /// awaits the streamed request.
        /// </summary>
        private async Task SendAsync()
        {
            // ✅ 设置初始可见性
            WelcomeVisibility = Visibility.Collapsed;
            AIResponseVisibility = Visibility.Visible;

            // Whitespace-only input passes CanSend but stops here, so the only effect is the
            // visibility switch above.
            if (!string.IsNullOrWhiteSpace(InputText))
            {

               

                Messages.Add(new ChatMessage { Content = InputText, Time = DateTime.Now, IsSender = true });

                Application.Current.Dispatcher.Invoke(() =>
                {
                    AIResponse += InputText+ "\r\n";
                });

                //隐藏缩略图
                ThumbnailVisibility = Visibility.Collapsed;

                MyStopwatch.Restart();

                ReasoningEnd = false;

             
                // FirstToken is reset so that the elapsed-time line is written once for this send.
                FirstToken = true;
             

                //注册事件响应
                // Removed first: a send that was refused, cancelled or timed out left them attached.
                ResponsesApiResult.OnStatusChanged -= _statusChangedHandler;
                ResponsesApiResult.OnFunctionCall -= _functionCallHandler;
                ResponsesApiResult.OnStatusChanged += _statusChangedHandler;
                ResponsesApiResult.OnFunctionCall += _functionCallHandler;

                //调用豆包API
                // 创建请求内容
                string strPrompt = InputText;


                _cts?.Dispose();
                var timeout = TimeSpan.FromMinutes(2);
                // The send ends after 2 minutes or through CancelSendAsync, whichever comes first.
                _cts = new CancellationTokenSource(timeout);
                

                List<string> _encodedImages = new List<string>();

                // Only the file paths of the picked thumbnails are passed on; the decoded bitmaps
                // are used for display only.
                foreach(ThumbnailItem item in ThumbnailList)
                {
                    _encodedImages.Add(item.ThumbnailPath);
                 }

                // Clearing before the request ties the images to this prompt only; the next send
                // carries none unless more are picked.
                ThumbnailList.Clear();


                // The first callback receives each response chunk as JSON and the second any error
                // text, and both run on the UI thread. Example: if the first chunk comes 842.7 ms
                // after Restart, "Elapsed:842.7(ms), Ready to output" is appended before that
                // chunk is parsed.
                await _doubaoChat.SendRequestAsync(_doubaoChat.GetWebSearchJsonStringForHttpClient(strPrompt, _encodedImages), new System.Action<string>((string jsonresult) =>
                    {
                        

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if(FirstToken)
                            {
                                FirstToken = false;
                                AIResponse += $"Elapsed:{MyStopwatch.Elapsed.TotalMilliseconds}(ms), Ready to output \r\n";
                            }
                            // The chunk itself is not appended here; AIResponse grows only through
                            // the handlers subscribed above when ResponsesApiResult raises its
                            // events.
                            ResponsesApiResult.Parse(jsonresult);
                        });
                    }), new System.Action<string>((string errorString) =>
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (!string.IsNullOrEmpty(errorString))
                            {
                                AIResponse += errorString+ "\r\n";
                            }
                        });
                    }), _cts.Token);


                // Input is cleared only after the awaited request call returns, so the prompt
                // stays in the box while the answer streams.
                InputText = string.Empty;
                ScrollToBottom();
            }
        }

        private bool CanSend()
        {
            return !string.IsNullOrEmpty(InputText);
        }




        /// <summary>
        /// Cancels whatever token _cts holds at the moment: the chat send, or the web-search call
        /// if a function call replaced it. Before the first send _cts is null and nothing happens.
        /// </summary>
        public void CancelSendAsync()
        {
            //Send按钮变为方形时，点击取消
            _cts?.Cancel();
        }
        private void ScrollToBottom()
        {
        }


        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, string propertyName = null)
        {


            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        //缩略图列表
        // 第一个元素的索引为0
        // 最后一个元素的索引是 ThumbnailList.Count - 1
        public ObservableCollection<ThumbnailItem> ThumbnailList { get; }
            = new ObservableCollection<ThumbnailItem>();

        // ✅ 是否显示缩略图列表
        private Visibility _thumbnailVisibility = Visibility.Collapsed;
        public Visibility ThumbnailVisibility
        {
            get => _thumbnailVisibility;
            set => SetField(ref _thumbnailVisibility, value);
        }

        private BitmapImage _thumbnailSource;
        public BitmapImage ThumbnailSource
        {
            get => _thumbnailSource;
            set
            {

                SetField(ref _thumbnailSource, value);
            }
        }


        public ICommand OpenImageCommand
        {
            get
            {

                // The command parameter is ignored; every execution opens the file dialog.
                return new RelayCommand<object>(_ => OpenImage());
            }
        }


        private void OpenImage()
        {
            var dlg = new OpenFileDialog { Filter = "(*.jpg;*.jpeg;*.png;*.bmp)|*.jpg;*.jpeg;*.png;*.bmp" };
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(dlg.FileName);
                    // Only the width is set, so the height keeps the aspect ratio: a 4000x3000
                    // photo decodes to a 300x225 bitmap.
                    bitmap.DecodePixelWidth = 300; // 仅解码缩略图大小，减少内存占用
                    // OnLoad reads the whole file during EndInit, so the image file is not held
                    // open afterwards.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    bitmap.Freeze(); // 跨线程可用

                    // 如果已有 3 个缩略图，删除最早一个
                    if (ThumbnailList.Count >= 3)
                    {
                        // With three thumbnails present, index 0 (the oldest) is removed before
                        // adding, so the list never holds more than three.
                        ThumbnailList.RemoveAt(0);
                    }

                    ThumbnailItem item = new ThumbnailItem();
                    // The path is stored beside the bitmap because SendAsync sends paths, not
                    // bitmaps.
                    item.ThumbnailPath = dlg.FileName;
                    item.ThumbnailSource = bitmap;
                    ThumbnailList.Add(item);

                    ThumbnailVisibility = Visibility.Visible;
                }
                catch (Exception ex)
                {
                    // A file that fails to decode throws before RemoveAt, so the list stays
                    // unchanged and only the message is shown.
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }


        public ICommand CloseThumbnailCommand
        {
            get
            {
                return new RelayCommand<ThumbnailItem>(CloseThumbnail);
            }
        }

        /// <summary>
        /// item must not be null; its bitmap is dropped before removal, and the thumbnail strip
        /// hides once the last item is gone.
        /// </summary>
        private void CloseThumbnail(ThumbnailItem item)
        {

            item.ThumbnailSource = null;
            ThumbnailList.Remove(item);
            if (ThumbnailList.Count <= 0)
            {
                ThumbnailVisibility = Visibility.Collapsed;
            }
        }

        public ICommand PreviewImageCommand
        {
            get
            {
                return new RelayCommand<System.Windows.Media.Imaging.BitmapImage>(new System.Action<System.Windows.Media.Imaging.BitmapImage>((System.Windows.Media.Imaging.BitmapImage img) =>
                {

                    BitmapImage bitmap = new BitmapImage();

                    bitmap.BeginInit();
                    // The preview reloads from the thumbnail's UriSource without DecodePixelWidth,
                    // so it shows the full-size image rather than the 300 px thumbnail.
                    bitmap.UriSource = img.UriSource;
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    bitmap.Freeze();

                    var previewWindow = new Window
                    {
                        Title = "Image Preview",
                        Content = new System.Windows.Controls.Image { Source = bitmap, Stretch = System.Windows.Media.Stretch.Uniform },
                        SizeToContent = SizeToContent.WidthAndHeight,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    // ShowDialog blocks the caller until the preview window is closed.
                    previewWindow.ShowDialog();
                }));
            }
        }

        // 缩略图项
        public class ThumbnailItem
        {
            /// <summary>
            /// Plain auto-properties without change notification; an item only pairs a display
            /// bitmap with its file path.
            /// </summary>
            public BitmapImage ThumbnailSource { get; set; }

            public string ThumbnailPath { get; set; }
        }

    }



    // 这是一个可复用的行为类，用于让任何 ListBox 在有新项目添加时自动滚动到底部。
    public static class ListBoxBehavior
    {
        // 定义一个名为 "ScrollOnNewItem" 的附加属性。
        // 当这个属性被设置为 true 时，ListBox 就会具备自动滚动的行为。
        public static readonly DependencyProperty ScrollOnNewItemProperty =
            DependencyProperty.RegisterAttached("ScrollOnNewItem", typeof(bool), typeof(ListBoxBehavior),
                new PropertyMetadata(false, OnScrollOnNewItemChanged));

        // 获取 ScrollOnNewItem 属性的值。通常你不需要直接用这个方法。
        public static bool GetScrollOnNewItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(ScrollOnNewItemProperty);
        }

        // 设置 ScrollOnNewItem 属性的值。在 XAML 中使用。
        public static void SetScrollOnNewItem(DependencyObject obj, bool value)
        {
            obj.SetValue(ScrollOnNewItemProperty, value);
        }

        // 当附加属性的值发生变化时（例如在 XAML 中设置），此方法会被调用。
        private static void OnScrollOnNewItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on a ListBox and only when the value becomes true; setting it back to
            // false removes no handler.
            if (d is ListBox listBox && e.NewValue is bool newValue && newValue)
            {
                // 获取 ListBox 绑定的数据源的默认视图 (ICollectionView)。
                // ICollectionView 提供了一种对数据进行排序、筛选、分组以及监听集合变化的方法。
                var view = CollectionViewSource.GetDefaultView(listBox.ItemsSource);

                // GetDefaultView returns null when ItemsSource is still null, and then no
                // subscription is made on this path.
                if (view != null)
                {
                    // 订阅 ICollectionView 的 CollectionChanged 事件。
                    // 这样，每当底层数据集合发生增、删、改等操作时，我们的代码就能收到通知。
                    view.CollectionChanged += (sender, args) =>
                    {
                        // 我们只关心新增 (Add) 的项目。
                        if (args.Action == NotifyCollectionChangedAction.Add)
                        {
                            // 使用 listBox.ScrollIntoView() 方法将 ListBox 的视图（Viewport）
                            // 强制滚动到指定的项目上。在这里，我们传入新添加的项目，它就会显示在屏幕上。
                            listBox.ScrollIntoView(args.NewItems[0]);
                        }
                    };
                }

                // The Loaded handler repeats the lookup after the ListBox has loaded, when
                // ItemsSource may have been set.
                listBox.Loaded += ListBox_Loaded;

            }
        }

        private static void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                // 获取 ListBox 绑定的数据源的默认视图 (ICollectionView)。
                // ICollectionView 提供了一种对数据进行排序、筛选、分组以及监听集合变化的方法。
                var view = CollectionViewSource.GetDefaultView(listBox.ItemsSource);

                if (view != null)
                {
                    // 订阅 ICollectionView 的 CollectionChanged 事件。
                    // 这样，每当底层数据集合发生增、删、改等操作时，我们的代码就能收到通知。
                    view.CollectionChanged += (snder, args) =>
                    {
                        // 我们只关心新增 (Add) 的项目。
                        if (args.Action == NotifyCollectionChangedAction.Add)
                        {
                            // 使用 listBox.ScrollIntoView() 方法将 ListBox 的视图（Viewport）
                            // 强制滚动到指定的项目上。在这里，我们传入新添加的项目，它就会显示在屏幕上。
                            listBox.ScrollIntoView(args.NewItems[0]);
                        }
                    };
                }
            }
        }
    }
}
