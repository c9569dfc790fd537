/*
 * Turns chunks of server-sent-event text from a streamed responses API into status changes and
 * display text. All state lives in static members, so consecutive Parse calls continue one stream.
 * Parse splits a chunk into lines, sends each through _Parse, and raises OnStatusChanged with the
 * resulting Status and text for every line. An event: line only moves Status forward and records
 * the status it replaced in PrevStatus. The data: line that follows is read as JSON and, depending
 * on Status, PrevStatus, ResponseType and ItemType, yields a text delta, a separator banner or
 * nothing; deltas also accumulate into SummaryText or OutputText.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace VolcEngine
{
    /// <summary>
    ///  处理 ResponsesApi 返回的流式响应数据
    /// </summary>
    public class ResponsesApiResult
    {
        /// <summary>
        /// 状态
        /// </summary>
        public enum E_Status
        {
            /// <summary>
            /// Status_Unkown is only the initial value; every other member except
            /// Status_AllCompleted is set solely by the matching event: line in _Parse.
            /// </summary>
            Status_Unkown = 0, //未知

            ResponseStatus_Created,
            ResponseStatus_InProgress,
            ResponseStatus_OutputItemAdded,
            ResponseStatus_OutputItemDone,
            ResponseStatus_Completed,

            WebSearchStatus_InProgress,
            WebSearchStatus_Searching,
            WebSearchStatus_Completed,

            MessageStatus_ContentPartAdded,
            MessageStatus_OutputTextDelta,
            MessageStatus_OutputTextDone,
            MessageStatus_ConetentPartDone,

            ReasoningStatus_SummaryPartAdded,
            ReasoningStatus_SummaryTextDelta,
            ReasoningStatus_SummaryTextDone,
            ReasoningStatus_SummaryPartDone,
            
            FunctionCallStatus_Delta,
            FunctionCallStatus_Done,

            /// <summary>
            /// Reached both by a data: [DONE] line and by a data: line whose JSON type is
            /// response.completed.
            /// </summary>
            Status_AllCompleted, // event:data: [DONE]
        }

        // 状态变化回调
        public static event Action<E_Status, string> OnStatusChanged;

        // 推理总结文本
        public static string SummaryText { get; set; } = null;
        // 输出文本
        public static string OutputText { get; set; } = null;

        /// <summary>
        /// Raised from _Parse with the call_id when the data: line after a
        /// response.output_item.added event carries an item of type function_call; it fires before
        /// the banner text for that line reaches OnStatusChanged.
        /// </summary>
        public static event Action<string> OnFunctionCall;

        /// <summary>
        /// 获取当前状态
        /// </summary>
        public static E_Status Status { get; set; } = E_Status.Status_Unkown;
        /// <summary>
        /// Holds the status that was current when the latest event: line arrived; the delta and
        /// done handling compare against it to detect the first delta after a start event and the
        /// end of a streamed run.
        /// </summary>
        public static E_Status PrevStatus { get; set; } = E_Status.Status_Unkown;

        /// <summary>
        /// 当前event
        /// </summary>
        // event: response.created //创建response,用户可以获取status=in_progress的response_id
        // event: response.in_progress //response处理中
        // event: response.output_item.added //模型回复内容输出开始
        // event: response.content_part.added //消息输出开始
        // event: response.function_call_arguments.delta
        // event: response.function_call_arguments.done
        // event: response.reasoning_summary_part.added //思考过程开始
        // event: response.reasoning_summary_text.delta
        // event: response.reasoning_summary_text.done
        // event: response.reasoning_summary_part.done
        // event: response.web_search_call.in_progress //联网搜索中
        // event: response.web_search_call.searching //正在搜索
        // event: response.web_search_call.completed //搜索完成
        // event: response.output_text.delta
        // event: response.output_text.done
        // event: response.content_part.done
        // event: response.output_item.done
        // event: response.completed //一次response交互完成，function call重新触发一次response交互
        // event: data: [DONE]
        public static string ResponseType { get; set; } = "";
        /// <summary>
        /// Taken from item.type of the data: line that follows response.output_item.added and
        /// cleared on response.created, so a function_call item type does not carry into the next
        /// response; it selects the banner for output_item.added.
        /// </summary>
        public static string ItemType { get; set; } = ""; //function_call
        /// <summary>
        /// Keeps the last function_call call_id until another one replaces it; unlike ItemType it
        /// is not cleared on response.created.
        /// </summary>
        public static string FunctionCallId { get; set; } = ""; //function_call

        /// <summary>
        /// 一次性解析分段数据
        /// </summary>
        /// <param name="strAllLine"></param>
        public static void Parse(string strAllLine)
        {
            // Both CRLF and LF endings are accepted, and RemoveEmptyEntries drops the blank lines
            // that separate events, so they never reach _Parse or the callback.
            string[] lines = strAllLine.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            
            foreach (var line in lines)
            {
                string strText = _Parse(line);
                // Fires once per non-empty line, including event: lines and unrecognised lines,
                // which give empty text; a data: payload that is not a JSON object makes _Parse
                // throw, and the remaining lines of this chunk are not processed.
                OnStatusChanged?.Invoke(Status, strText);
            }
        }

        internal static string _Parse(string line)
        {
            // Event lines carry no payload: they only select the state that decides how the next
            // data: line is treated, and they always return an empty string.
            if (line.StartsWith("event:"))
            {
                string strEvent = line.Replace("event:", "").TrimStart();

                switch (strEvent)
                {
                    // Every case follows one pattern: the net effect of the if is PrevStatus = old
                    // Status, then Status takes the new value. Example: content_part.added then
                    // output_text.delta leaves PrevStatus = MessageStatus_ContentPartAdded and
                    // Status = MessageStatus_OutputTextDelta; a second delta event then makes both
                    // equal to MessageStatus_OutputTextDelta.
                    case "response.created":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.ResponseStatus_Created;
                        ItemType = "";
                        break;
                    case "response.in_progress":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.ResponseStatus_InProgress;
                        break;
                    case "response.output_item.added":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.ResponseStatus_OutputItemAdded;
                        break;
                    case "response.output_item.done":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.ResponseStatus_OutputItemDone;
                        break;
                    case "response.completed":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.ResponseStatus_Completed;
                        break;
                    case "response.content_part.added":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.MessageStatus_ContentPartAdded;
                        break;
                    case "response.output_text.delta":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.MessageStatus_OutputTextDelta;
                        break;
                    case "response.output_text.done":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.MessageStatus_OutputTextDone;
                        break;
                    case "response.content_part.done":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.MessageStatus_ConetentPartDone;
                        break;
                    case "response.reasoning_summary_part.added":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.ReasoningStatus_SummaryPartAdded;
                        break;
                    case "response.reasoning_summary_text.delta":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.ReasoningStatus_SummaryTextDelta;
                        break;
                    case "response.reasoning_summary_text.done":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.ReasoningStatus_SummaryTextDone;
                        break;
                    case "response.reasoning_summary_part.done":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.ReasoningStatus_SummaryPartDone;
                        break;
                    case "response.web_search_call.in_progress":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.WebSearchStatus_InProgress;
                        break;

                    case "response.web_search_call.searching":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.WebSearchStatus_Searching;
                        break;

                    case "response.web_search_call.completed":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.WebSearchStatus_Completed;
                        break;
                    case "response.function_call_arguments.delta":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.FunctionCallStatus_Delta;
                        break;
                    case "response.function_call_arguments.done":
                        if (PrevStatus != Status)
                        {
                            PrevStatus = Status;
                        }
                        Status = E_Status.FunctionCallStatus_Done;
                        break;
                    // An event name not listed here leaves Status and PrevStatus unchanged, so the
                    // next data: line is handled as if it belonged to the previous event.
                    default:
                        break;
                }

                return "";
            }

            // Set when a data line closes a run of deltas, so the returned text starts with a line
            // break that ends the streamed line.
            bool bIncNextLine = false;
            bool bNeedNextLine = false;

            if (line.StartsWith("data:"))
            {
                string strData = line.Replace("data:", "").TrimStart();

                if (!string.IsNullOrEmpty(strData))
                {
                    // A literal [DONE] payload is not JSON; it only switches Status to
                    // Status_AllCompleted, and the method falls through to return an empty string.
                    if (string.Compare(strData, "[DONE]") == 0)
                    {
                        Status = E_Status.Status_AllCompleted;
                    }
                    else // 解析data:JSON字符串数据
                    {
                        // The payload's type field is kept in ResponseType for the banner switch
                        // below, and a delta field, when present, becomes the text returned for
                        // delta events.
                        JObject jObject = (JObject)JsonConvert.DeserializeObject(strData);
                        string strText = string.Empty;
                        if (jObject.TryGetValue("type", out var response_type))
                        {
                            ResponseType = response_type.ToString();
                        }

                        if (jObject.TryGetValue("delta", out var deltaValue))
                        {
                            strText = deltaValue.ToString();
                        }

                        // The item is inspected only when the preceding event was
                        // response.output_item.added, so item objects in other events do not
                        // change ItemType or raise OnFunctionCall again.
                        if (jObject.TryGetValue("item", out var itemValue) && Status == E_Status.ResponseStatus_OutputItemAdded)
                        {
                            if (itemValue is JObject itemObj)
                            {
                                if (itemObj.TryGetValue("type", out var typeValue))
                                {
                                    ItemType = typeValue.ToString();

                                    if (ItemType == "function_call")
                                    {
                                        if (itemObj.TryGetValue("call_id", out var callIdValue))
                                        {
                                            FunctionCallId = callIdValue.ToString();
                                            OnFunctionCall?.Invoke(FunctionCallId);
                                        }
                                    }
                                }
                            }
                        }

                        // Text deltas return immediately and never get a banner, and the first
                        // delta after the matching start event resets the accumulator. Example:
                        // after content_part.added, deltas "Hel" and "lo" leave OutputText =
                        // "Hello" and return each piece separately.
                        switch (Status) 
                        {
                            case E_Status.ReasoningStatus_SummaryTextDelta: // response.reasoning_summary_text.delta
                                if(PrevStatus == E_Status.ReasoningStatus_SummaryPartAdded)
                                {
                                    SummaryText = "";
                                }
                                SummaryText += strText;
                                return strText;
                            case E_Status.ReasoningStatus_SummaryTextDone: // response.reasoning_summary_text.done
                                // A done event right after deltas asks for a leading CRLF, so any
                                // banner that follows starts on a new line instead of continuing
                                // the streamed text.
                                if (PrevStatus == E_Status.ReasoningStatus_SummaryTextDelta)
                                {
                                    bIncNextLine = true;
                                }
                                break;
                            case E_Status.MessageStatus_OutputTextDelta: // response.output_text.delta
                                if (PrevStatus == E_Status.MessageStatus_ContentPartAdded)
                                {
                                    OutputText = "";
                                }
                                OutputText += strText;
                                return strText;
                            case E_Status.FunctionCallStatus_Done: // response.function_call_arguments.done
                                if (PrevStatus == E_Status.FunctionCallStatus_Delta)
                                {
                                    bIncNextLine = true;
                                }
                                break;
                            case E_Status.MessageStatus_OutputTextDone: // response.output_text.done
                                if (PrevStatus == E_Status.MessageStatus_OutputTextDelta)
                                {
                                    bIncNextLine = true;
                                }
                                break;
                            // These statuses need no handling here; their output comes only from
                            // the ResponseType banners below.
                            case E_Status.MessageStatus_ConetentPartDone: // response.content_part.done
                            case E_Status.ReasoningStatus_SummaryPartAdded: // response.reasoning_summary_part.added
                            case E_Status.ReasoningStatus_SummaryPartDone: // response.reasoning_summary_part.done
                            case E_Status.FunctionCallStatus_Delta: // response.function_call_arguments.delta
                                break;
                        }

                        string strCR = bIncNextLine ? "\r\n" : "";

                        // The banner is chosen by the JSON type of this data line rather than by
                        // Status, and it is appended after any CRLF chosen above.
                        switch (ResponseType)
                        {
                            case "response.output_item.added":
                                // Only output_item.added distinguishes item kinds; the
                                // function_call banner includes the call id stored from this same
                                // line.
                                switch (ItemType)
                                {
                                    case "web_search_call":
                                        strCR += "----------------Web Search Begin----------------------\r\n";
                                        break;
                                    case "function_call":
                                        strCR += "----------------Function Call Begin----------------------" + "call_id:" + FunctionCallId + "\r\n";
                                        break;
                                    case "reasoning":
                                        strCR += bNeedNextLine ? "----------------" + ResponseType + "----------------------\r\n" : "";
                                        break;
                                    default:
                                        strCR += bNeedNextLine ? "----------------" + ResponseType + "----------------------\r\n" : "";
                                        break;
                                }
                                break;
                            case "response.content_part.added":
                                strCR += "----------------Message Begin----------------------\r\n";
                                break;
                            case "response.reasoning_summary_part.added":
                                strCR += "----------------Reasoning Begin----------------------\r\n";
                                break;
                            case "response.reasoning_summary_text.done":
                                strCR += bNeedNextLine ? "----------------response.reasoning_summary_text.done----------------------, Text: 【上面已流式输出所有内容，这里省略】\r\n" : "";
                                break;
                            case "response.output_text.done":
                                strCR += bNeedNextLine ? "----------------response.output_text.done----------------------, Text: 【上面已流式输出所有内容，这里省略】\r\n" : "";
                                break;
                            case "response.reasoning_summary_part.done":
                                strCR += "----------------Reasoning Completed----------------------\r\n";
                                break;
                            case "response.content_part.done":
                                strCR += "----------------Message Completed----------------------\r\n";
                                break;
                            case "response.web_search_call.searching":
                                strCR += "----------------Web Search in progress----------------------\r\n";
                                break;
                            case "response.web_search_call.completed":
                                strCR += "----------------Web Search Completed----------------------\r\n";
                                break;
                            case "response.function_call_arguments.done":
                                strCR += "----------------Function Call Completed----------------------\r\n";
                                break;
                            // Reasoning and function-call argument deltas are returned raw with no
                            // banner; output_text deltas that follow their event line have already
                            // returned in the Status switch.
                            case "response.reasoning_summary_text.delta":
                                return strText;
                            case "response.function_call_arguments.delta":
                                return strText;
                            case "response.completed":
                                strCR += bNeedNextLine ? "----------------" + ResponseType + "----------------------\r\n" : "";
                                // A response.completed payload also forces Status to
                                // Status_AllCompleted, so the Parse callback for this line reports
                                // completion before any [DONE] line arrives.
                                Status = E_Status.Status_AllCompleted;
                                break;
                            default:
                                strCR += bNeedNextLine ? "----------------" + ResponseType + "----------------------\r\n" : "";
                                break;
                        }

                        return strCR;
                    }
                }
            }

            // Lines that are neither event: nor data:, and data: lines with an empty payload or
            // [DONE], end here with no text.
            return "";
        }

    }
}
