// Stand-in for MonoMod.RuntimeDetour's ILHook: reads the target's body with Mono.Cecil, lets the manipulator edit it,
// and makes the running method follow the edited body through a transpiler of the real Lib.Harmony.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Mono.Cecil;
using Mono.Cecil.Cil;
using MonoMod.Cil;

namespace MonoMod.RuntimeDetour
{
    public class ILHook : IDisposable
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.ILHook");
        private static readonly Dictionary<MethodBase, (ILContext context, Dictionary<Instruction, int> original)> edits = new Dictionary<MethodBase, (ILContext, Dictionary<Instruction, int>)>();
        private static readonly MethodInfo transpiler = typeof(ILHook).GetMethod(nameof(Transpiler), BindingFlags.NonPublic | BindingFlags.Static);

        public MethodBase Method { get; }

        /// <summary>Applies at once: the method runs its edited body from the next call on.</summary>
        public ILHook(MethodBase from, ILContext.Manipulator manipulator)
        {
            Method = from ?? throw new ArgumentNullException(nameof(from));
            var module = ModuleDefinition.ReadModule(from.Module.Assembly.Location);
            var definition = (MethodDefinition)module.LookupToken(from.MetadataToken);
            var context = new ILContext(definition);
            var original = new Dictionary<Instruction, int>();
            for (int i = 0; i < context.Instrs.Count; i++) original[context.Instrs[i]] = i;
            manipulator(context);
            lock (edits) edits[from] = (context, original);
            harmony.Patch(from, transpiler: new HarmonyMethod(transpiler));
        }

        /// <summary>Gives the method back its own body.</summary>
        public void Dispose()
        {
            harmony.Unpatch(Method, transpiler);
            lock (edits) edits.Remove(Method);
        }

        /// <summary>Rebuilds the method from the edited Cecil body: original instructions keep their labels and blocks, emitted ones are added.</summary>
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            (ILContext context, Dictionary<Instruction, int> indices) edit;
            lock (edits) edit = edits[original];
            var codes = instructions.ToList();
            if (codes.Count != edit.indices.Count) throw new InvalidOperationException("IL hook on " + original + ": the body read has " + edit.indices.Count + " instructions, the running one " + codes.Count);
            foreach (var instr in edit.context.Instrs)
            {
                if (!edit.indices.TryGetValue(instr, out int k))
                {
                    yield return Local(edit.context.Emitted[instr].Clone(), codes);
                    continue;
                }
                var code = codes[k];
                if (code.opcode.Value != instr.OpCode.Value)
                {
                    code.opcode = ILCursor.ToEmit(instr.OpCode);
                    if (instr.OpCode.OperandType == OperandType.InlineNone) code.operand = null;
                }
                yield return code;
            }
        }

        /// <summary>A local given by its index is loaded through the running method's own local.</summary>
        private static CodeInstruction Local(CodeInstruction code, List<CodeInstruction> codes)
        {
            if (code.operand is int index && (code.opcode == System.Reflection.Emit.OpCodes.Ldloc || code.opcode == System.Reflection.Emit.OpCodes.Ldloc_S))
            {
                var local = codes.Select(c => c.operand).OfType<System.Reflection.Emit.LocalBuilder>().FirstOrDefault(l => l.LocalIndex == index);
                if (local != null) return new CodeInstruction(code.opcode, local);
            }
            return code;
        }
    }
}
