/*
 * Builds TaskResponseMessage results from the two request kinds, always copying the request ID
 * into TaskID, and resolves the requesting user from a request's claims. Success sets only
 * Succeeded and TaskID; cancel sets Succeeded false and Cancelled true without errors; failure
 * sets both flags false and fills Errors. Only the TaskRequestMessage failure path carries over
 * errors already recorded on the request.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Extensions
{
    using System;
    using System.Linq;
    using GrapeCity.Enterprise.Storage.Facade;
    using Grapecity.Enterprise.Scheduler.Facade.Models;
    using Grapecity.Enterprise.Scheduler.Facade.User;

    /// <summary>
    /// 消息扩展
    /// </summary>
    public static class MessageExtensions
    {
        /// <summary>
        /// 创建失败返回消息
        /// </summary>
        /// <param name="request">请求消息</param>
        /// <param name="error">错误</param>
        /// <returns>返回消息</returns>
        public static TaskResponseMessage CreateFailResponse(this TaskRequestMessage request, TaskError error)
        {
            // Wraps the single error so both overloads share the merge with earlier errors.
            return CreateFailResponse(request, new TaskError[] { error });
        }

        /// <summary>
        /// 创建失败返回消息
        /// </summary>
        /// <param name="request">请求消息</param>
        /// <param name="errors">错误</param>
        /// <returns>返回消息</returns>
        public static TaskResponseMessage CreateFailResponse(this TaskRequestMessage request, TaskError[] errors)
        {
            // Errors already on request.Done come first, and a missing Done or Errors counts as
            // none. Example: Done holding two errors plus one new error gives a response with
            // three errors, the new one last.
            TaskError[] passErrors = request.Done?.Errors ?? Array.Empty<TaskError>();

            return new TaskResponseMessage
            {
                Succeeded = false,
                Cancelled = false,
                TaskID = request.ID,
                Errors = passErrors.Concat(errors).ToArray()
            };
        }

        /// <summary>
        /// 创建取消返回消息
        /// </summary>
        /// <param name="requst">请求消息</param>
        /// <returns>返回消息</returns>
        public static TaskResponseMessage CreateCancelResponse(this TaskRequestMessage requst)
        {
            return new TaskResponseMessage
            {
                Succeeded = false,
                Cancelled = true,
                TaskID = requst.ID
            };
        }

        /// <summary>
        /// 创建成功返回消息
        /// </summary>
        /// <param name="request">请求消息</param>
        /// <returns>返回消息</returns>
        public static TaskResponseMessage CreateSuccessResponse(this TaskRequestMessage request)
        {
            // Cancelled and Errors are not assigned here, so they keep whatever values
            // TaskResponseMessage initializes them with.
            return new TaskResponseMessage
            {
                Succeeded = true,
                TaskID = request.ID
            };
        }

        /// <summary>
        /// 创建取消返回消息
        /// </summary>
        /// <param name="requst">请求消息</param>
        /// <returns>返回消息</returns>
        public static TaskResponseMessage CreateCancelResponse(this TaskSimpleRequestMessage requst)
        {
            // The cancel and success responses for simple requests match their TaskRequestMessage
            // counterparts field for field.
            return new TaskResponseMessage
            {
                Succeeded = false,
                Cancelled = true,
                TaskID = requst.ID
            };
        }

        /// <summary>
        /// 创建成功返回消息
        /// </summary>
        /// <param name="request">请求消息</param>
        /// <returns>返回消息</returns>
        public static TaskResponseMessage CreateSuccessResponse(this TaskSimpleRequestMessage request)
        {
            return new TaskResponseMessage
            {
                Succeeded = true,
                TaskID = request.ID
            };
        }

        /// <summary>
        /// 创建失败返回消息
        /// </summary>
        /// <param name="request">请求消息</param>
        /// <param name="errors">错误</param>
        /// <returns>返回消息</returns>
        public static TaskResponseMessage CreateFailResponse(this TaskSimpleRequestMessage request, TaskError errors)
        {
            // Unlike the TaskRequestMessage overload, no earlier errors are merged: Errors holds
            // exactly the one error passed in.
            TaskResponseMessage responseMessage = new TaskResponseMessage();
            responseMessage.Succeeded = false;
            responseMessage.Cancelled = false;
            responseMessage.TaskID = request.ID;
            responseMessage.Errors = new TaskError[] { errors };
            return responseMessage;
        }

        /// <summary>
        /// 获取请求的用户
        /// </summary>
        /// <param name="request">请求消息</param>
        /// <returns>用户信息</returns>
        /// <exception cref="ArgumentNullException">请求或声明为空</exception>
        public static IUser GetUser(this TaskRequestMessage request)
        {
            // The checks run in order, so a null request is reported before its claims are read.
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (request.Claims == null)
            {
                // nameof yields just "Claims" as the reported parameter name.
                throw new ArgumentNullException(nameof(request.Claims));
            }

            // Each call builds a new ScheduleUser from the claims; nothing is cached on the
            // request.
            return new ScheduleUser(request.Claims);
        }

        /// <summary>
        /// 获取请求的用户
        /// </summary>
        /// <param name="request">请求消息</param>
        /// <returns>用户信息</returns>
        /// <exception cref="ArgumentNullException">请求或声明为空</exception>
        public static IUser GetUser(this TaskSimpleRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (request.Claims == null)
            {
                throw new ArgumentNullException(nameof(request.Claims));
            }

            // Applies the same checks and construction as the TaskRequestMessage overload.
            return new ScheduleUser(request.Claims);
        }
    }
}
