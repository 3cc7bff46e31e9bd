// Stand-in for MonoMod.Cil: the IL context a manipulator edits (the target's body read with Mono.Cecil) and the cursor that emits into it.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;

namespace MonoMod.Cil
{
    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        public MethodDefinition Method { get; }
        public ModuleDefinition Module => Method.Module;
        public Mono.Cecil.Cil.MethodBody Body => Method.Body;
        public Collection<Instruction> Instrs => Method.Body.Instructions;

        /// <summary>What each emitted instruction becomes in the running method (Harmony's form).</summary>
        internal readonly Dictionary<Instruction, CodeInstruction> Emitted = new Dictionary<Instruction, CodeInstruction>();

        public ILContext(MethodDefinition method) { Method = method; }
    }

    public class ILCursor
    {
        public ILContext Context { get; }
        /// <summary>The position emitted instructions go to: before the instruction at this index.</summary>
        public int Index { get; set; }

        public ILCursor(ILContext context) { Context = context; }

        public ILCursor Emit(OpCode opcode) => Insert(Instruction.Create(opcode), new CodeInstruction(ToEmit(opcode)));

        public ILCursor Emit(OpCode opcode, FieldInfo field) =>
            Insert(Instruction.Create(opcode, Context.Module.ImportReference(field)), new CodeInstruction(ToEmit(opcode), field));

        public ILCursor Emit(OpCode opcode, int value)
        {
            if (opcode.OperandType == OperandType.InlineVar || opcode.OperandType == OperandType.ShortInlineVar)
                return Insert(Instruction.Create(opcode, Context.Body.Variables[value]), new CodeInstruction(ToEmit(opcode), value));
            return Insert(Instruction.Create(opcode, value), new CodeInstruction(ToEmit(opcode), value));
        }

        /// <summary>Emits a call of <paramref name="cb"/> that takes its arguments from the stack.</summary>
        public int EmitDelegate<T>(T cb) where T : Delegate
        {
            // In this stub the Cecil body gets only a call of the delegate type's Invoke, with no
            // delegate loaded onto the stack. The running method reaches the delegate through the
            // Harmony CallClosure entry instead. MonoMod itself writes the delegate's load into
            // the body it emits, or a direct call where the delegate wraps a static method.
            Insert(Instruction.Create(OpCodes.Call, Context.Module.ImportReference(typeof(T).GetMethod("Invoke"))), CodeInstruction.CallClosure(cb));
            return Index - 1;
        }

        private ILCursor Insert(Instruction instr, CodeInstruction running)
        {
            Context.Instrs.Insert(Index, instr);
            Context.Emitted[instr] = running;
            Index++;
            return this;
        }

        private static readonly Dictionary<short, System.Reflection.Emit.OpCode> emitOpCodes = new Dictionary<short, System.Reflection.Emit.OpCode>();

        internal static System.Reflection.Emit.OpCode ToEmit(OpCode opcode)
        {
            lock (emitOpCodes)
            {
                if (emitOpCodes.Count == 0)
                    foreach (var f in typeof(System.Reflection.Emit.OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        var op = (System.Reflection.Emit.OpCode)f.GetValue(null);
                        emitOpCodes[op.Value] = op;
                    }
                return emitOpCodes[opcode.Value];
            }
        }
    }
}
