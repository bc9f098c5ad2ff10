/*
 * Checks the files of an upload session to see whether each validated file's references to other
 * files in the same session can be resolved, and marks the files whose references fail.
 * CheckSessionReadyAsync drops Invalid files, keys the rest by Id and hands them to
 * ReferenceValidator. That class walks the reference graph depth-first with an explicit stack,
 * starting from files that no other validated file references. A file is settled only after the
 * files it references are settled; cycles are collected during the walk and judged afterwards.
 * Clean files are then promoted in the order they were settled, and the same session object is
 * returned.
 */
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public static class SessionValidator
    {
        /// <summary>
        /// ToDictionary throws ArgumentException if two non-invalid files share an Id.
        /// customValidation, when given, runs only for files that have no reference errors;
        /// returning false marks the file as failed without adding an error of its own.
        /// </summary>
        public static async Task<UploadSession> CheckSessionReadyAsync(UploadSession session, Func<ValidatedFile, bool> customValidation = null)
        {
            var files = (await session.GetFilesAsync()).Where(item => item.State != FileState.Invalid);
            var filesDict = files.ToDictionary(f => f.Id);
            var validator = new ReferenceValidator(filesDict, customValidation);
            await validator.ResolveReferencesAsync();
            return session;
        }

        /// <summary>
        /// Holds the bookkeeping for one run: a file counts as inspected once it sits in
        /// InspectedFiles or InspectedWithErrors, and it stays on ToBeInspected from when it is
        /// pushed until it is settled. CheckSessionReadyAsync makes one instance per call and calls
        /// ResolveReferencesAsync on it once.
        /// </summary>
        private class ReferenceValidator
        {
            // Цепочка проверенных файлов, ожидающих окончательного резолва ссылок. 
            // В случае ошибок эта цепочка отбрасывается.
            // Сохраняем порядок проверки для резолва в правильном порядке.
            private readonly List<MultiStateFile> InspectedFiles = new List<MultiStateFile>();

            // Файлы, которые проверять, включая файлы для которых проверка уже выполняется.
            // Тут может быть несколько циклов или неправильных ссылок, так что храним стек а не цепочку.
            private readonly Stack<MultiStateFile> ToBeInspected = new Stack<MultiStateFile>();

            // Файлы, которые проверены и содержат ошибки.
            private readonly List<MultiStateFile> InspectedWithErrors = new List<MultiStateFile>();

            // Циклы в ссылках.
            private readonly List<List<MultiStateFile>> Cycles = new List<List<MultiStateFile>>();

            /// <summary>
            /// Session files keyed by Id. References are resolved only against this map, so every
            /// check ignores targets outside it.
            /// </summary>
            private readonly IDictionary<string, MultiStateFile> _files;

            protected ReferenceValidator() { }

            public ReferenceValidator(IDictionary<string, MultiStateFile> files, Func<ValidatedFile, bool> customValidation)
            {
                _files = files;
                _customValidation = customValidation;
            }

            private readonly Func<ValidatedFile, bool> _customValidation;

            public async Task ResolveReferencesAsync()
            {
                // Resetting the result lists makes every file be judged again on each call.
                InspectedWithErrors.Clear();
                InspectedFiles.Clear();
                Cycles.Clear();

                //Очищаем ошибки.
                foreach (var file in _files.Values)
                {
                    //Обнуляем резолв ссылок.
                    if (file.State == FileState.Valid)
                    {
                        // Only a file whose State equals Valid exactly is unresolved. State is
                        // read again after the await, so the Validated test below sees whatever
                        // state UnresolveAsync leaves.
                        await file.UnresolveAsync();
                    }
                    if (file.State.HasFlag(FileState.Validated))
                    {
                        // Old errors are dropped so that only the messages added in this run
                        // remain.
                        file.ValidatedFile.Errors.Clear();
                    }
                }

                //Ищем корни.
                foreach (var file in _files.Values)
                {
                    // Roots are validated files that no validated file references, so a file that
                    // references itself is never a root.
                    if (IsRoot(file))
                    {
                        ToBeInspected.Push(file);
                    }
                }

                // Repeats until every validated file is settled. Files that no root reaches, such
                // as A→B→A where neither is a root, are picked up by the seeding below.
                while (_files.Values.Any(f => f.State.HasFlag(FileState.Validated) && !IsInspected(f)))
                {
                    if (ToBeInspected.Count == 0)
                    {
                        // When the stack is empty and work is left, the first unsettled validated
                        // file becomes a new starting point; in A→B→A that is whichever of A and B
                        // the dictionary yields first.
                        ToBeInspected.Push(_files.Values.First(f => f.State.HasFlag(FileState.Validated) && !IsInspected(f)));
                    }

                    // Depth-first post-order: the top file is inspected again and again. Each call
                    // either pushes one unsettled child and leaves the parent in place, or settles
                    // the parent.
                    while (ToBeInspected.TryPeek(out var file))
                    {
                        if (!file.State.HasFlag(FileState.Validated))
                        {
                            throw new InvalidOperationException();
                        }
                        // True means the file was just put in InspectedWithErrors, so its stored
                        // content is rewritten with the new errors.
                        var needsUpdate = InspectFile(file);

                        if (needsUpdate)
                        {
                            await file.UpdateValidatedFileContentAsync();
                        }

                        // Popping only settled files keeps a parent on the stack while its pushed
                        // child is processed. The parent is then inspected again and sees the
                        // child's outcome.
                        if (InspectedFiles.Contains(file) || InspectedWithErrors.Contains(file))
                        {
                            ToBeInspected.Pop();
                        }
                    }

                    // Cycles are judged only after the stack drains, because by then every member
                    // of each recorded cycle has been settled.
                    InspectCycles();
                    // Cycle members that ended with errors, whether from InspectFile or from
                    // InspectCycles, have their content rewritten. Distinct avoids writing a file
                    // twice when it sits in several cycles.
                    foreach (var file in Cycles.SelectMany(c => c).Distinct().Where(f => InspectedWithErrors.Contains(f)))
                    {
                        await file.UpdateValidatedFileContentAsync();
                    }
                    // Cycles of this pass are handled; later passes only find new ones.
                    Cycles.Clear();

                    // InspectedFiles keeps the settling order, in which a referenced file comes
                    // before the file that referenced it (except within a cycle), so promotion
                    // follows that order. Files already Valid are skipped.
                    foreach (var file in InspectedFiles)
                    {
                        if (!file.State.HasFlag(FileState.Valid))
                        {
                            await file.PromoteToResolvedAsync();
                        }
                    }
                }
            }

            /// <summary>
            /// Returns false without settling when it pushes an unsettled child, false after
            /// settling the file as clean, and true after settling it with errors. The caller tells
            /// the first two cases apart by checking the lists.
            /// </summary>
            private bool InspectFile(MultiStateFile currentFile)
            {
                if (!currentFile.State.HasFlag(FileState.Validated))
                {
                    throw new InvalidOperationException();
                }

                var resolvedDocRefs = currentFile.ValidatedFile.ResolvedResourceRefs;

                foreach (var resourceRef in resolvedDocRefs)
                {
                    // Only children that are in the map, are not in the Uploading, Uploaded or
                    // Invalid states and are still unsettled need walking; the others are judged
                    // in the error pass below.
                    if (TryGetFileInSession(resourceRef, out var childFile)
                             && childFile.State != FileState.Uploading
                             && childFile.State != FileState.Uploaded
                             && childFile.State != FileState.Invalid
                             && !InspectedFiles.Contains(childFile)
                             && !InspectedWithErrors.Contains(childFile))
                    {
                        if (ToBeInspected.Contains(childFile))
                        {
                            // Stack enumeration runs from the top, which is the current file, down
                            // to the child. With A, B, C pushed in that order and C referencing A,
                            // the cycle is [C, B, A].
                            var cycle = ToBeInspected.TakeWhile(msf => msf != childFile).ToList();
                            cycle.Add(childFile);
                            // SequenceEqual compares in order, so only an identical sequence
                            // counts as already recorded.
                            if (!Cycles.Any(c => c.SequenceEqual(cycle)))
                            {
                                Cycles.Add(cycle);
                            }
                        }
                        else
                        {
                            // Only one child is pushed per call, and the method returns at once so
                            // that the child is settled before the parent is looked at again.
                            ToBeInspected.Push(childFile);

                            return false;
                        }
                    }
                }

                var hasErrors = false;
                var errors = currentFile.ValidatedFile.Errors;
                foreach (var resourceRef in currentFile.ValidatedFile.UnresolvedReferences)
                {
                    // The document type goes into the context as a key with the documentType_
                    // prefix, not as readable text.
                    var documentTypeKey = "documentType_" + resourceRef.Reference.DocumentType;
                    errors.Add(new UploadException("uploadErr_10009",
                        new Dictionary<string, string>
                        {
                            {"documentType", documentTypeKey},
                            {"DocumentName", resourceRef.DocumentName}
                        },
                        isReferenceError: true));
                    hasErrors = true;
                }

                // A second pass over the same references, now that every child outside a cycle is
                // settled, turns each child's state into an error on this file.
                foreach (ResolvedResourceRef resolvedRef in resolvedDocRefs)
                {
                    if (TryGetFileInSession(resolvedRef, out var childFile))
                    {
                        var resourceRef = resolvedRef.ResourceRef;
                        if (childFile.State == FileState.Uploading)
                        {
                            errors.Add(new UploadException("uploadErr_10010",
                                new Dictionary<string, string>
                                {
                                    {"resourceName", resourceRef.DocumentName},
                                    {"DocumentId", GetIdByFile(childFile) }
                                },
                                isReferenceError: true));
                            hasErrors = true;
                        }
                        else if (childFile.State == FileState.Uploaded)
                        {
                            errors.Add(new UploadException("uploadErr_10011",
                                new Dictionary<string, string>
                                {
                                    {"resourceName", resourceRef.DocumentName},
                                    {"DocumentId", GetIdByFile(childFile) }
                                },
                                isReferenceError: true));
                            hasErrors = true;
                        }
                        else if (childFile.State == FileState.Invalid)
                        {
                            errors.Add(new UploadException("uploadErr_10012",
                                new Dictionary<string, string>
                                {
                                    {"resourceName", resourceRef.DocumentName},
                                    {"DocumentId", GetIdByFile(childFile) }
                                },
                                isReferenceError: true));
                            hasErrors = true;
                        }
                        else if (InspectedWithErrors.Contains(childFile)
                            && !Cycles.Any(c => c.Contains(childFile) && c.Contains(currentFile)))
                        {
                            errors.Add(new UploadException("uploadErr_10013",
                                new Dictionary<string, string>
                                {
                                    {"resourceName", resourceRef.DocumentName}
                                },
                                isReferenceError: true));
                            hasErrors = true;
                        }
                        else if (!Cycles.Any(c => c.Any(f => f == childFile)) //файл не в цикле
                                 && (!InspectedFiles.Contains(childFile)
                                 && ToBeInspected.Contains(childFile)))
                        {
                            // This is reached only if a child still on the stack was neither
                            // settled nor recorded in a cycle, which the first loop rules out for
                            // children in the map.
                            throw new InvalidOperationException();
                        }
                    }
                }

                var customValidationResult = true;
                // Once a reference error is found the custom check is skipped, so it only sees
                // files whose references are all in order.
                if (_customValidation != null && !hasErrors)
                {
                    customValidationResult = _customValidation.Invoke(currentFile.ValidatedFile);
                }
                if (hasErrors || !customValidationResult)
                {
                    InspectedWithErrors.Add(currentFile);
                    return true;
                }
                else
                {
                    InspectedFiles.Add(currentFile);
                    return false;
                }
            }

            /// <summary>
            /// Judges the cycles found in this pass. A two-file cycle is an error by itself, and
            /// any cycle holding a failed file spreads the failure to its other members.
            /// </summary>
            private void InspectCycles()
            {
                List<MultiStateFile> filesWithErrors = new List<MultiStateFile>();

                foreach (var cycle in Cycles)
                {
                    // Only mutual pairs such as A↔B get uploadErr_10014, each naming the other
                    // file; longer cycles are not errors unless a member failed.
                    if (cycle.Count == 2)
                    {
                        cycle.ForEach(file =>
                        {
                            var anotherFile = cycle.Where(f => f != file).Single();
                            file.ValidatedFile.Errors.Add(new UploadException("uploadErr_10014",
                                new Dictionary<string, string>
                                {
                                    {"anotherFileName", anotherFile.Attributes.Name}
                                },
                                isReferenceError: false));

                            filesWithErrors.Add(file);
                            InspectedFiles.Remove(file);
                            InspectedWithErrors.Add(file);
                        });
                    }

                    // Collected after the pair step, so both members of a pair count as bad here.
                    var cycleBadFiles = cycle.Where(f => InspectedWithErrors.Contains(f)).ToList();
                    filesWithErrors = filesWithErrors.Union(cycleBadFiles).ToList();
                }

                #region Добавление сообщений в сообщение в цикле о том, что и из-за чего сломалось

                foreach (var cycle in Cycles)
                {
                    // badFilesInCycle is a lazy query, but filesWithErrors does not change in this
                    // loop, so every use sees the same set. Example: cycle [C, B, A] with B failed
                    // gives C and A one uploadErr_10015 each, naming B.
                    var badFilesInCycle = cycle.Intersect(filesWithErrors);
                    var thereAreBad = badFilesInCycle.Any();
                    if (thereAreBad)
                    {

                        foreach (var file in cycle.Where(f => !badFilesInCycle.Contains(f)))
                        {
                            foreach (var badFile in badFilesInCycle)
                            {
                                var error = new UploadException("uploadErr_10015",
                                    new Dictionary<string, string>
                                    {
                                        {"badFileName", badFile.Attributes.Name}
                                    },
                                    isReferenceError: false);

                                //Проверка является лишней, там уже идет проверка ссылок и Set дает O(1), но в тестах есть проверки на количество.
                                if (!file.ValidatedFile.Errors.Any(e => e == error))
                                {
                                    file.ValidatedFile.Errors.Add(error);
                                }
                            }

                            // Good members move from the clean list to the error list, so they are
                            // not promoted and ResolveReferencesAsync rewrites their content.
                            InspectedFiles.Remove(file);
                            if (!InspectedWithErrors.Contains(file))
                            {
                                InspectedWithErrors.Add(file);
                            }
                        }

                    }
                }

                #endregion Добавление сообщений в сообщение в цикле о том, что и из-за чего сломалось
            }

            /// <summary>
            /// Scans the resolved references of every validated file, so checking all files costs
            /// time proportional to files times references.
            /// </summary>
            private bool IsRoot(MultiStateFile file)
            {
                if ((file.State & FileState.Validated) != FileState.Validated)
                {
                    return false;
                }

                var otherFiles = _files.Values.Where(msf =>
                    (msf.State & FileState.Validated) == FileState.Validated);

                foreach (var otherFile in otherFiles)
                {
                    var resolvedRefs = otherFile.ValidatedFile.ResolvedResourceRefs;
                    foreach (var resolvedRef in resolvedRefs)
                    {
                        if (TryGetFileInSession(resolvedRef, out var childFile) && childFile == file)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            private bool IsInspected(MultiStateFile file)
            {
                return InspectedFiles.Contains(file) || InspectedWithErrors.Contains(file);
            }


            /// <summary>
            /// Looks up by ResourceId. A reference to an id outside the map, including one to an
            /// Invalid file filtered out in CheckSessionReadyAsync, returns false.
            /// </summary>
            private bool TryGetFileInSession(ResolvedResourceRef resolvedRef, out MultiStateFile file)
            {
                return _files.TryGetValue(resolvedRef.ResourceId, out file);
            }

            /// <summary>
            /// Supplies the DocumentId context value for the uploadErr_10010 to uploadErr_10012
            /// errors.
            /// </summary>
            private string GetIdByFile(MultiStateFile file)
            {
                return file.Id;
            }
        }
    }
}
