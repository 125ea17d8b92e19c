using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Telvorix.Core.Data.BtrieveClient.Config;
using Telvorix.Core.Data.BtrieveClient.Contratcts;
using Telvorix.Core.Data.BtrieveClient.Contratcts.Enums;
using Telvorix.Core.Data.BtrieveClient.Extensions;
using Telvorix.Core.Data.BtrieveClient.Metadata;
using Telvorix.Core.Data.BtrieveClient.Metadata.Enums;
using BtrieveTypes = Telvorix.Core.Data.BtrieveClient.Metadata.Enums;

namespace Telvorix.Core.Data.BtrieveClient.Data
{
    internal class BtrCommand : IBtrCommand
    {
        private const int Take = 2;
        private const int Eg2 = 2, Eg3 = 3;

        private static readonly BtrStatus[] LocalStatus;
        private byte[] _position;
        private int _top;
        private short _keyNumber;
        private string _key;
        private uint _bufferLength;
        private byte[] _dataBuffer;
        private Func<short, string, string> _getStat;

        static BtrCommand()
        {
            LocalStatus = new[]
            {
                BtrStatus.None,
                BtrStatus.RejectCountReached,
                BtrStatus.DataBufferLengthOverrun
            };
        }

        private BtrCommand()
        {
        }

        /// <summary>
        /// metodo responsavel por criar uma instancia de IBtrCommand
        /// </summary>
        /// <returns></returns>
        public static IBtrCommand Create()
        {
            return new BtrCommand();
        }

        /// <summary>
        /// Metodo responsavel por ler o arquivo com o tipo de pesquisa extendida
        /// </summary>
        /// <returns></returns>
        public IEnumerable<byte[]> ExecuteReader()
        {
            return ExecuteReader(BtrCommandType.GetExtended);
        }

        /// <summary>
        /// Metodo responsavel por ler o arquivo com o tipo de pesquisa definido
        /// </summary>
        /// <param name="commandType"></param>
        /// <returns></returns>
        public IEnumerable<byte[]> ExecuteReader(BtrCommandType commandType)
        {
            return commandType == BtrCommandType.GetExtended
                ? ReaderExtended(_dataBuffer, _bufferLength)
                : ReaderExtended((ushort)_bufferLength);
        }

        /// <summary>
        /// Atribuicao da chave da busca
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public IBtrCommand SetKey(string key)
        {
            _key = key;
            return this;
        }

        /// <summary>
        /// Atribuicao do indice do arquivo
        /// </summary>
        /// <param name="keyNumber"></param>
        /// <returns></returns>
        public IBtrCommand SetKeyNumber(short keyNumber)
        {
            _keyNumber = (short)(keyNumber >= 0 ? keyNumber : 0);
            return this;
        }

        /// <summary>
        /// Atribuição do numero de registros que deve ser retornado
        /// </summary>
        /// <param name="top"></param>
        /// <returns></returns>
        public IBtrCommand SetTop(int top)
        {
            _top = top;
            return this;
        }

        /// <summary>
        /// Atribuicao do tamanho do buffer de retorno do registro
        /// </summary>
        /// <param name="bufferLength"></param>
        /// <returns></returns>
        public IBtrCommand SetBufferSize(uint bufferLength)
        {
            _bufferLength = bufferLength;
            return this;
        }

        /// <summary>
        /// Atribuicao da posição do arquivo
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public IBtrCommand SetPosition(byte[] position)
        {
            _position = position;
            return this;
        }

        /// <summary>
        /// Atribuição do Buffer de retorno com o tamanho definido
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <returns></returns>
        public IBtrCommand SetDataBuffer(byte[] dataBuffer)
        {
            _dataBuffer = dataBuffer;
            return this;
        }

        /// <summary>
        /// atribuição do stat do btStatus
        /// </summary>
        /// <param name="getStat"></param>
        /// <returns></returns>
        public IBtrCommand SetGetStat(Func<short, string, string> getStat)
        {
            _getStat = getStat;
            return this;
        }

        /// <summary>
        /// Metodo que insere em paralelo os registros novos, 
        /// interrompendo a inserção no primeiro erro
        /// </summary>
        /// <param name="getBuffers"></param>
        public void Save(Func<ushort, IEnumerable<string>> getBuffers)
        {
            ushort bufferLength = (ushort)_bufferLength;
            BtrStatus status = BtrStatus.None;

            Parallel.ForEach(getBuffers.Invoke(bufferLength), (buffer, loopState) =>
                                   {
                                       ushort length = bufferLength;
                                       BtrStatus btrStatus;
                                       lock (_position)
                                           btrStatus = BtrInteropServices.BTRCALL((short)BtrieveTypes.Function.Insert, _position, Encoding.Default.GetBytes(buffer), ref length, new byte[BtrConstants.KeyBufferLen], BtrConstants.KeyBufferLen, 0);

                                       if (btrStatus != BtrStatus.None)
                                       {
                                           status = btrStatus;
                                           loopState.Break();
                                       }
                                   });

            if (status != BtrStatus.None)
                throw new BtrException(status);
        }

        public UpdateResult Update(IEnumerable<string> keys, Func<string, string> createBuffer)
        {
            BtrStatus status;
            ushort bufferLength = (ushort)_bufferLength;
            byte[] buffer;
            BtrStatus[] wasteBtrStatus = { BtrStatus.RecordInUse, BtrStatus.FileInUse };
            UpdateResult updateResult = new UpdateResult(keys.Count());

            foreach (var key in keys)
            {
                BtrRecordBuffer btrRecordBuffer = new BtrRecordBuffer();
                int btrRecordBufferSize = Marshal.SizeOf(btrRecordBuffer);

                status = BtrInteropServices.BTRCALL((short)BtrieveTypes.Function.GetEqual, _position, ref btrRecordBuffer,
                    ref btrRecordBufferSize, key.ToCharArray(), (short)key.Length, _keyNumber);

                if (status != 0)
                {
                    updateResult.AddError(new BtrException(status), key);
                    continue;
                }

                string json = createBuffer.Invoke(btrRecordBuffer.DocDescPlural);
                buffer = Encoding.Default.GetBytes(json);
                if (buffer.Length < bufferLength)
                    Array.Resize(ref buffer, bufferLength);

                status = BtrInteropServices.BTRCALL((short)BtrieveTypes.Function.Update, _position, buffer,
                    ref bufferLength, new byte[BtrConstants.KeyBufferLen], (short)key.Length, _keyNumber);

                if (status != 0)
                {
                    if (!wasteBtrStatus.Any(s => status == s))
                    {
                        updateResult.AddError(new BtrException(status), key);
                        continue;
                    }
                    continue;
                }

                updateResult.AddSuccess(key);
            }

            return updateResult;
        }

        public UpdateResult Remove(IEnumerable<string> keys)
        {
            BtrStatus status;
            keys = (keys ?? new string[0]).ToArray();

            ushort bufferLength = (ushort)_bufferLength;
            BtrStatus[] wasteBtrStatus = { BtrStatus.RecordInUse, BtrStatus.FileInUse };
            UpdateResult updateResult = new UpdateResult(keys.Count());

            foreach (var key in keys)
            {
                BtrRecordBuffer btrRecordBuffer = new BtrRecordBuffer();
                int btrRecordBufferSize = Marshal.SizeOf(btrRecordBuffer);

                status = BtrInteropServices.BTRCALL((short)BtrieveTypes.Function.GetEqual, _position,
                    ref btrRecordBuffer, ref btrRecordBufferSize, key.ToCharArray(), (short)key.Length, _keyNumber);

                if (status != 0)
                {
                    updateResult.AddError(new BtrException(status), key);
                    continue;
                }

                status = BtrInteropServices.BTRCALL((short)BtrieveTypes.Function.Delete, _position, new byte[0], ref bufferLength, new byte[0], 0, _keyNumber);

                if (status == 0)
                {
                    updateResult.AddSuccess(key);
                    continue;
                }

                if (status != 0)
                {
                    if (!wasteBtrStatus.Any(s => status == s))
                    {
                        updateResult.AddError(new BtrException(status), key);
                        continue;
                    }
                }
            }

            return updateResult;
        }

        /// <summary>
        /// Metodo que retorna os registros em estilo pagina informando a quantidade de registros por pagina
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <param name="bufferLength"></param>
        /// <returns></returns>
        private IEnumerable<byte[]> ReaderExtended(byte[] dataBuffer, uint bufferLength)
        {
            StartSearch searchEnum = StartSearch.UC;
            int total = 0;

            _key = _getStat.Invoke(_keyNumber, _key);

            BtrStatus status;
            do
            {
                byte[] keyBuffer = Encoding.Default.GetBytes(_key);
                byte[] rdBuffer = new byte[bufferLength];

                dataBuffer.CopyTo(rdBuffer, 0);

                uint bfLength = bufferLength;

                //Realiza a consulta no arquivo
                status = BtrInteropServices.BTRCALL((short)BtrieveTypes.Function.GetExtended, _position,
                    rdBuffer, ref bfLength, keyBuffer, (short)keyBuffer.Length, _keyNumber);

                //get record count
                int actual = BitConverter.ToInt16(rdBuffer.Take(Take).ToArray(), 0);
                total += actual;

                if (bfLength > 2 && status == BtrStatus.EndOfFile && actual > 0)
                {
                    yield return rdBuffer;
                    break;
                }

                ////faz a leitura reset o filtro
                if (LocalStatus.Contains(status) && actual > 0)
                {
                    _key = Encoding.Default.GetString(keyBuffer);
                    yield return rdBuffer;
                }

                if (searchEnum == StartSearch.UC)
                {
                    searchEnum = StartSearch.EG;

                    byte[] buffer = Encoding.ASCII.GetBytes(searchEnum.ToString());

                    dataBuffer[Eg2] = buffer[0];
                    dataBuffer[Eg3] = buffer[1];
                }
                //sai do loop caso atingir o total informado na consulta
                //caso de fim de arquivo EndOfFile
                //caso de erro InvalidDescriptor
                //caso de erro de indice da chave usada InvalidPositioning
            } while (total < _top && status != BtrStatus.InvalidPositioning && status != BtrStatus.EndOfFile
                     && status != BtrStatus.InvalidPositioning && status != BtrStatus.InvalidDescriptor);
        }

        /// <summary>
        /// retorna registros em estilo paginação onde a proxima pagina recupera no indx atual 
        /// </summary>
        /// <param name="bufferLength"></param>
        /// <returns></returns>
        private IEnumerable<byte[]> ReaderExtended(ushort bufferLength)
        {
            var step_first = ReadingMode.StepFirst;
            var step_next = ReadingMode.StepNext;

            if (!string.IsNullOrEmpty(_key))
            {
                step_first = ReadingMode.GetGE;
                step_next = ReadingMode.GetNext;
            }

            int total = 0;
            var dataBuffer = new byte[bufferLength];
            var keyBuffer = new byte[BtrConstants.KeyBufferLen];

            Encoding.Default.GetBytes(_key).CopyTo(keyBuffer, 0);

            BtrStatus status = BtrInteropServices.BTRCALL((short)step_first, _position, dataBuffer, ref bufferLength, keyBuffer, (short)keyBuffer.Length, _keyNumber);

            while (status == BtrStatus.None)
            {
                string localKey = Encoding.Default.GetString(keyBuffer).Replace('\0', ' ').Trim();

                //caso a chave da busca local realizada seja diferente da selecionada sai do loop, 
                //já que é retornado o primeiro valor da busca caso não tenha o valor exato retornado a busca.
                if (localKey != _key.Trim())
                    yield break;

                yield return (byte[])dataBuffer.Clone();

                total++;
                if (total == _top)
                    yield break;

                Encoding.Default.GetBytes(localKey).CopyTo(keyBuffer, 0);
                status = BtrInteropServices.BTRCALL((short)step_next, _position, dataBuffer, ref bufferLength, keyBuffer, (short)keyBuffer.Length, _keyNumber);
            }
        }
    }
}
